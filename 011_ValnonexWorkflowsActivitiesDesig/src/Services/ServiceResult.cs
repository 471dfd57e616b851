/*
 * Holds the outcome of a service call: either a Result with IsValid true, or an ErrorMessage with
 * IsValid false and Result left at its default.
 */
namespace Valnonex.Workflows.Activities.Design.Services
{
	public class ServiceResult<T>
	{
		public ServiceResult(string errorMessage)
		{
			IsValid = false;
			ErrorMessage = errorMessage;
		}

		public ServiceResult(T result)
		{
			Result = result;
			IsValid = true;
		}

		public T Result { get; private set; }

		public bool IsValid { get; private set; }

		public string ErrorMessage { get; private set; }
	}
}
