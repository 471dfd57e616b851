/*
 * Invokes a non-public instance method on an object by name through reflection.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Valnonex.CUSTUtility.Core
{

    public class ReflectionUtils
    {
        public static void CallProtectedMethod(object instance, string methodName, params object[] args)
        {
            if (instance == null) throw new ArgumentNullException(nameof(instance));

            var type = instance.GetType();

            // The overload is chosen from the arguments' runtime types, with null arguments
            // counted as object; the invoked method's return value is discarded.
            var method = type.GetMethod(methodName,
                BindingFlags.NonPublic | BindingFlags.Instance,
                null,
                CallingConventions.Any,
                args.Select(p => p?.GetType() ?? typeof(object)).ToArray(),
                null);

            if (method == null)
                throw new MissingMethodException("Method " + methodName + " not found");

            method.Invoke(instance, args);
        }
    }
}
