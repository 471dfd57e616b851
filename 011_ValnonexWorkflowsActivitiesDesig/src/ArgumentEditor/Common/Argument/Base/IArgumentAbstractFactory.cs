using System;
using System.Activities.Presentation.Model;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.Common.Argument.Base
{
    /// <summary>
    /// Creates workflow arguments of one value type from expression text and sets them on an
    /// activity.
    /// </summary>
    public interface IArgumentAbstractFactory
    {
        T CreateArgument<T>(string expression) where T : System.Activities.Argument;

        void SetValue(ModelItem activityModelItem, string propertyName, Object argument);
    }

    /// <summary>
    /// Creates an argument of the direction T (InArgument, OutArgument, InOutArgument).
    /// </summary>
    public interface IArgumentFactoryMethod<out T> where T : System.Activities.Argument
    {
        T CreateArgument(string expression);
    }

    /// <summary>
    /// Sets a created argument or variable reference as the value of an activity property.
    /// </summary>
    public interface IVariableFactoryMethod
    {
        void SetValue(ModelItem activityModelItem, string propertyName, Object argument);
    }
}
