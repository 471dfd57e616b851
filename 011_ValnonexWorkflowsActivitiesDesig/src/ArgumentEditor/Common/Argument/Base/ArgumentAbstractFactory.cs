using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Linq;
using System.Reflection;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.Common.Argument.Base
{
    public abstract class ArgumentAbstractFactory : IArgumentAbstractFactory
    {
        /// <summary>
        /// Create an argument using a factory with the specified argument type from validation rules.
        /// </summary>
        /// <typeparam name="T">Argument type to create</typeparam>
        /// <param name="expression">Expression of the argument</param>
        /// <returns>The created argument</returns>
        public T CreateArgument<T>(string expression) where T : System.Activities.Argument
        {
            // The argument's direct base type selects the IArgumentFactoryMethod<> interface, e.g.
            // InArgument<string> maps to InArgument.
            var factoryType = typeof(T).BaseType;
            var genericInterface = typeof(IArgumentFactoryMethod<>).MakeGenericType(factoryType);

            // The factory must implement the interface for exactly that base type; otherwise the
            // type is rejected before any invocation.
            if (GetType().GetInterfaces().All(a => a != genericInterface))
            {
                throw new Exception(String.Format("Argument type {0} is not supported!", typeof(T).FullName));
            }

            var method = genericInterface.GetMethod("CreateArgument", BindingFlags.Instance | BindingFlags.Public);
            // Calls through the interface method, so explicit interface implementations are
            // reached as well.
            return (T)method.Invoke(this, new object[] { expression });
        }

        /// <summary>
        /// Set the value of a property of the activity, if this factory implements <see cref="IVariableFactoryMethod"/>.
        /// </summary>
        /// <param name="activityModelItem">Model item of the activity</param>
        /// <param name="propertyName">Name of the property</param>
        /// <param name="argument">Value to set</param>
        public void SetValue(ModelItem activityModelItem, string propertyName, Object argument)
        {
            // Only factories that implement IVariableFactoryMethod can set property values; all
            // others throw.
            if (this is IVariableFactoryMethod variableFactory)
            {
                variableFactory.SetValue(activityModelItem, propertyName, argument);
            }
            else
                throw new Exception($"Factory {this.GetType()} not implement IVariableFactoryMethod interface.");
        }
    }
}
