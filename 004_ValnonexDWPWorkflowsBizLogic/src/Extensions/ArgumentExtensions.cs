/*
 * Points an Argument's Expression at a VB value or VB reference that ArgumentUtils builds for the
 * argument's own ArgumentType, then returns the same argument so calls can chain.
 */
using System.Activities;
using Valnonex.DWP.Workflows.BizLogic.NewTransformation;

namespace Valnonex.DWP.Workflows.BizLogic.Extensions
{
    public static class ArgumentExtensions
    {
        public static T WrapWithVbValue<T>(this T argument, object value) where T : Argument
        {
            // The cast throws InvalidCastException if ArgumentUtils returns anything that is not
            // an ActivityWithResult.
            argument.Expression = (ActivityWithResult)ArgumentUtils.CreateVbValue(value, argument.ArgumentType);
            return argument;
        }

        public static T WrapWithVbReference<T>(this T argument, object value) where T : Argument
        {
            argument.Expression = (ActivityWithResult)ArgumentUtils.CreateVbReference(value, argument.ArgumentType);
            return argument;
        }
    }
}
