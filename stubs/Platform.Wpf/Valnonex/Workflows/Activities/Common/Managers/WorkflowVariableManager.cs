// Stand-in for the application platform (workflow designer support).
using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Linq;
namespace Valnonex.Workflows.Activities.Common.Managers
{
    /// <summary>
    /// Finds the variables and workflow arguments visible from an activity in the designer model:
    /// the Variables of every enclosing activity, and the arguments (Properties) of the root.
    /// </summary>
    public class WorkflowVariableManager
    {
        private readonly ModelItem _activityModelItem;

        public WorkflowVariableManager(ModelItem activityModelItem)
        {
            _activityModelItem = activityModelItem;
        }

        /// <summary>
        /// Variables, and arguments usable in the direction (In: In and InOut arguments, Out: Out
        /// and InOut ones), whose value type matches valueType (any when null): the same type, or
        /// a derived one when isBaseType is set. Inner scopes hide outer names.
        /// </summary>
        public IDictionary<string, ReferenceItem> GetVariables(ArgumentDirection? direction, Type valueType = null, bool isBaseType = false)
        {
            var result = new Dictionary<string, ReferenceItem>();
            for (var item = _activityModelItem; item != null; item = item.Parent)
            {
                var variables = item.Properties?["Variables"]?.Collection;
                if (variables != null)
                {
                    foreach (var variable in variables)
                    {
                        var name = variable.Properties["Name"]?.ComputedValue as string;
                        var type = (variable.GetCurrentValue() as Variable)?.Type;
                        Add(result, new ReferenceItem(name, type, null), valueType, isBaseType);
                    }
                }

                var arguments = item.Properties?["Properties"]?.Collection;
                if (arguments != null && item.Parent == null)
                {
                    foreach (var argument in arguments)
                    {
                        var name = argument.Properties["Name"]?.ComputedValue as string;
                        var type = argument.Properties["Type"]?.ComputedValue as Type;
                        var argumentDirection = GetArgumentDirection(type);
                        if (argumentDirection == null)
                            continue;
                        var usable = direction == null || argumentDirection == ArgumentDirection.InOut || argumentDirection == direction;
                        if (usable)
                            Add(result, new ReferenceItem(name, type, argumentDirection), valueType, isBaseType);
                    }
                }
            }
            return result;
        }

        /// <summary>The value type of a visible variable or argument by name, else null.</summary>
        public Type GetVariableValueType(string name)
        {
            return name != null && GetVariables(null, null, false).TryGetValue(name.Trim(), out var item) ? item.GetValueType() : null;
        }

        /// <summary>Adds a variable of the type to the innermost scope that has Variables; null when there is none.</summary>
        public Variable CreateNewVariable(string name, Type type)
        {
            for (var item = _activityModelItem; item != null; item = item.Parent)
            {
                var variables = item.Properties?["Variables"]?.Collection;
                if (variables != null)
                {
                    var variable = Variable.Create(name, type ?? typeof(object), VariableModifiers.None);
                    variables.Add(variable);
                    return variable;
                }
            }
            return null;
        }

        /// <summary>The id of the workflow component being edited, kept in the root's ComponentId property.</summary>
        public Guid GetWorkflowComponentId()
        {
            var root = _activityModelItem;
            while (root?.Parent != null)
                root = root.Parent;
            var value = root?.Properties?["ComponentId"]?.ComputedValue;
            return value is Guid id ? id : Guid.Empty;
        }

        public static ArgumentDirection? GetArgumentDirection(Type argumentType)
        {
            if (argumentType == null)
                return null;
            if (typeof(InOutArgument).IsAssignableFrom(argumentType))
                return ArgumentDirection.InOut;
            if (typeof(OutArgument).IsAssignableFrom(argumentType))
                return ArgumentDirection.Out;
            if (typeof(InArgument).IsAssignableFrom(argumentType))
                return ArgumentDirection.In;
            return null;
        }

        /// <summary>True when a value of actualType can be used where expectedType is wanted.</summary>
        public static bool TypeMatches(Type expectedType, Type actualType)
        {
            if (expectedType == null || actualType == null)
                return expectedType == actualType;
            return expectedType.IsAssignableFrom(actualType);
        }

        private static void Add(IDictionary<string, ReferenceItem> result, ReferenceItem item, Type valueType, bool isBaseType)
        {
            if (string.IsNullOrEmpty(item.Name) || result.ContainsKey(item.Name))
                return;
            var itemType = item.GetValueType();
            // Without isBaseType a wanted class must match exactly; a wanted interface (such as
            // IEnumerable<Guid>) is met by any type implementing it.
            bool matches = isBaseType || valueType?.IsInterface == true ? TypeMatches(valueType, itemType) : valueType == itemType;
            if (valueType != null && !matches)
                return;
            result.Add(item.Name, item);
        }
    }
}
