using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common.Argument.Base;
using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Collections.Concurrent;
using System.Reflection;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.Common.Argument
{
    public static class ArgumentFactoryProvider
    {
        /// <summary>
        /// Closed generic MethodInfo objects are cached per type so MakeGenericMethod runs once per
        /// type rather than on every call.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, MethodInfo> FactoryCollectionMethods = new ConcurrentDictionary<Type, MethodInfo>();
        private static readonly ConcurrentDictionary<Type, MethodInfo> FactoryCreateArgumentMethods = new ConcurrentDictionary<Type, MethodInfo>();

        /// <summary>
        /// Set the value of a property of the activity using the factory with the specified generic type.
        /// </summary>
        /// <param name="activityModelItem">Model item of the activity.</param>
        /// <param name="argument">Value to set.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="argumentType">Type of the argument.</param>
        /// <param name="argumentBaseType">Base type of the argument. It's the generic type of the <see cref="ArgumentAbstractFactory"/>.</param>
        public static void SetValue(ModelItem activityModelItem, Object argument, string propertyName, Type argumentType, Type argumentBaseType)
        {
            // The factory is chosen by the base type; argumentType is not used here, so SetValue
            // throws unless that factory implements IVariableFactoryMethod.
            var factory = GetFactory(argumentBaseType);
            factory.SetValue(activityModelItem, propertyName, argument);
        }

        /// <summary>
        /// Create a argument using the factory with the specified argument type and generic type.
        /// </summary>
        /// <param name="expression">Expression of the argument.</param>
        /// <param name="argumentType">Type of the argument.</param>
        /// <param name="argumentBaseType">Base type of the argument. It's the generic type of the <see cref="ArgumentAbstractFactory"/>.</param>
        /// <returns>The Argument</returns>
        public static System.Activities.Argument CreateArgument(string expression, Type argumentType, Type argumentBaseType)
        {
            // Two type parameters are involved: argumentBaseType picks the factory, argumentType
            // closes CreateArgument<T>.
            var factory = GetFactory(argumentBaseType);

            var method = GetFactoryCreateArgumentMethod(argumentType);
            // Invoke wraps exceptions from CreateArgument, such as the unsupported-type error, in
            // a TargetInvocationException.
            return (System.Activities.Argument)method.Invoke(factory, new object[] { expression });
        }

        /// <summary>
        /// Get the method of CreateArgument from the <see cref="ArgumentAbstractFactory"/> class depend on the specified type.
        /// </summary>
        /// <param name="genericType">Argument type to create the generic method for</param>
        /// <returns>The method</returns>
        private static MethodInfo GetFactoryCreateArgumentMethod(Type genericType)
        {
            return FactoryCreateArgumentMethods.GetOrAdd(genericType, (type) =>
            {
                // Lookup by name assumes ArgumentAbstractFactory has exactly one public instance
                // method called CreateArgument; an overload would make GetMethod throw an
                // ambiguity exception.
                var factoryMethod = typeof(ArgumentAbstractFactory).GetMethod("CreateArgument", BindingFlags.Instance | BindingFlags.Public);
                return factoryMethod.MakeGenericMethod(type);
            });
        }

        /// <summary>
        /// Get the factory using the method of Factory from the <see cref="ArgumentFactoryCollection"/> class depend on the specified type.
        /// </summary>
        /// <param name="genericType">Generic type to create new generic type of <see cref="ArgumentFactory{T}"/></param>
        /// <returns>The factory</returns>
        private static ArgumentAbstractFactory GetFactory(Type genericType)
        {
            var factoryCollectionMethod = FactoryCollectionMethods.GetOrAdd(genericType, (type) =>
            {
                // Going through ArgumentFactoryCollection.Factory<T> keeps one shared factory
                // instance per type instead of creating a new one on each call.
                var method = typeof(ArgumentFactoryCollection).GetMethod("Factory", BindingFlags.Static | BindingFlags.Public);
                return method.MakeGenericMethod(type);
            });

            // Static generic method, so the target is null and there are no arguments.
            return (ArgumentAbstractFactory)factoryCollectionMethod.Invoke(null, null);
        }
    }
}
