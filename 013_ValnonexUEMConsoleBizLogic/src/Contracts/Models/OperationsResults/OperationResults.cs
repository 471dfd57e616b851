/*
 * Carries the outcome of a service call as a status, an optional message and, in the generic form,
 * an optional value, so callers check a result instead of catching exceptions. A result comes
 * either from the static factory methods on the base classes or from a derived class whose
 * constructor fixes the status and takes what that status needs. Success, SUCCESS and Done are one
 * value, 0, so comparing against any of them matches the same status.
 */
namespace Valnonex.UEMConsole.Contracts.Models.OperationsResults
{
    /// <summary>
    /// Outcome of an operation. The names the callers use for success share one value.
    /// </summary>
    public enum OperationResultStatus
    {
        /// <summary>
        /// Success is 0, the enum's default, so a result built without setting its status reads as
        /// success.
        /// </summary>
        Success = 0,
        SUCCESS = Success,
        Done = Success,
        Warning = 1,
        Error = 2
    }

    public class BaseOperationResult
    {
        public OperationResultStatus OperationResultStatus { get; set; }

        public string Message { get; set; }

        public static BaseOperationResult CreateSuccessResult(string message)
        {
            return new BaseOperationResult { OperationResultStatus = OperationResultStatus.Success, Message = message };
        }

        public static BaseOperationResult CreateWarningResult(string message)
        {
            return new BaseOperationResult { OperationResultStatus = OperationResultStatus.Warning, Message = message };
        }

        public static BaseOperationResult CreateErrorResult(string message)
        {
            return new BaseOperationResult { OperationResultStatus = OperationResultStatus.Error, Message = message };
        }
    }

    public class BaseOperationResult<T> : BaseOperationResult
    {
        public T Value { get; set; }

        /// <summary>
        /// Hides the base factory with new, so BaseOperationResult&lt;T&gt;.CreateErrorResult
        /// returns the generic type; Value is left at default(T).
        /// </summary>
        public static new BaseOperationResult<T> CreateErrorResult(string message)
        {
            return new BaseOperationResult<T> { OperationResultStatus = OperationResultStatus.Error, Message = message };
        }
    }

    public class SuccessOperationResult : BaseOperationResult
    {
        public SuccessOperationResult()
        {
            OperationResultStatus = OperationResultStatus.Success;
        }
    }

    public class SuccessOperationResult<T> : BaseOperationResult<T>
    {
        public SuccessOperationResult(T value)
        {
            OperationResultStatus = OperationResultStatus.Success;
            Value = value;
        }
    }

    /// <summary>
    /// Success with nothing found.
    /// </summary>
    public class SuccessNullOperationResult<T> : BaseOperationResult<T>
    {
        /// <summary>
        /// Value stays default(T), for example null for a reference type, so "nothing found" is
        /// told apart from an error by the status, not by the value.
        /// </summary>
        public SuccessNullOperationResult()
        {
            OperationResultStatus = OperationResultStatus.Success;
        }
    }

    public class WarningOperationResult<T> : BaseOperationResult<T>
    {
        /// <summary>
        /// A warning carries both a usable value and a message about it.
        /// </summary>
        public WarningOperationResult(T value, string message)
        {
            OperationResultStatus = OperationResultStatus.Warning;
            Value = value;
            Message = message;
        }
    }

    public class ErrorOperationResult : BaseOperationResult
    {
        public ErrorOperationResult(string message)
        {
            OperationResultStatus = OperationResultStatus.Error;
            Message = message;
        }
    }

    public class ErrorOperationResult<T> : BaseOperationResult<T>
    {
        public ErrorOperationResult(string message)
        {
            OperationResultStatus = OperationResultStatus.Error;
            Message = message;
        }
    }
}
