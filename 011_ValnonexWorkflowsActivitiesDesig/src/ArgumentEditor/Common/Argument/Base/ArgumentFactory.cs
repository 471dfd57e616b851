using System;
using System.Activities;
using System.Activities.Presentation.Model;
using Microsoft.VisualBasic.Activities;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.Common.Argument.Base
{
    /// <summary>
    /// Argument factory for values of type T: in-arguments read the expression as a VB value,
    /// out- and in/out-arguments as a VB reference, so "Total" becomes a value read from or a
    /// location written to the variable Total.
    /// </summary>
    public class ArgumentFactory<T> : ArgumentAbstractFactory,
        IArgumentFactoryMethod<InArgument>,
        IArgumentFactoryMethod<OutArgument>,
        IArgumentFactoryMethod<InOutArgument>,
        IVariableFactoryMethod
    {
        InArgument IArgumentFactoryMethod<InArgument>.CreateArgument(string expression)
        {
            return new InArgument<T>(new VisualBasicValue<T>(expression));
        }

        OutArgument IArgumentFactoryMethod<OutArgument>.CreateArgument(string expression)
        {
            return new OutArgument<T>(new VisualBasicReference<T>(expression));
        }

        InOutArgument IArgumentFactoryMethod<InOutArgument>.CreateArgument(string expression)
        {
            return new InOutArgument<T>(new VisualBasicReference<T>(expression));
        }

        void IVariableFactoryMethod.SetValue(ModelItem activityModelItem, string propertyName, Object argument)
        {
            ModelProperty property = activityModelItem.Properties[propertyName];
            if (property == null)
                throw new InvalidOperationException($"Property '{propertyName}' not found on {activityModelItem.ItemType}.");
            property.SetValue(argument);
        }
    }
}
