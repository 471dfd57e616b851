/*
 * Stores under the given name a typed InArgument wrapping a VisualBasicValue of the expression
 * text, replacing any existing entry, and returns the name.
 */
using System.Activities;
using System.Collections.Generic;
using Microsoft.VisualBasic.Activities;

namespace Valnonex.DWP.Workflows.BizLogic.Extensions
{
    public static class InputArgumentsExtensions
    {
        public static string AddArgument<T>(this IDictionary<string, InArgument> input, string name, string expression)
        {
            input[name] = new InArgument<T>(new VisualBasicValue<T>(expression));
            return name;
        }
    }
}
