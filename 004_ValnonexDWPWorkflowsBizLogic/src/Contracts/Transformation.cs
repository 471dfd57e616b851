using System;
using System.Activities;
using System.Collections.Generic;
using System.Linq;
using Valnonex.DWP.Workflows.Contracts.Transformation.Placeholders;
using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes;
using Valnonex.DWP.Workflows.Contracts.Xaml.Transformation;

namespace Valnonex.DWP.Workflows.Contracts.Transformation.Placeholders
{
    /// <summary>An argument a transformed value needs: its key, type and value (or the variable it reads).</summary>
    public class ArgumentPlaceholder
    {
        public string Key { get; set; }
        public Type Type { get; set; } = typeof(object);
        public object Value { get; set; }
        public string Variable { get; set; }
    }
}

namespace Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes
{
    public static class VariableValueTypeExtensions
    {
        /// <summary>The argument that passes the variable in: keyed by VariableProperty (else the variable name).</summary>
        public static ArgumentPlaceholder ToArgument(this DynamicVariableValueType value) => new ArgumentPlaceholder
        {
            Key = value.VariableProperty ?? value.Variable,
            Type = value.VariableType ?? typeof(object),
            Variable = value.AssignVariable ?? value.Variable
        };
    }
}

namespace Valnonex.DWP.Workflows.Contracts.Transformation
{
    /// <summary>The result of transforming a value: the object set on the activity property.</summary>
    public interface IValueTransformation
    {
        object Value { get; }
    }

    /// <summary>Turns a document value into the value of an activity property of one CLR type.</summary>
    public interface IValueTransformer
    {
        Type TypeToTransform { get; }
        Type ValueType { get; }
        ArgumentPlaceholder Argument { get; }
        IValueTransformer InitContext(TransformationContext context);
        IValueTransformation Transform(IValueType valueType, ActivityPropertyInfo propertyInfo, string actionId = null);
    }

    public interface IValueTransformer<out T> : IValueTransformer
    {
        new T Transform(IValueType valueType, ActivityPropertyInfo propertyInfo, string actionId = null);
    }

    public interface IValueTransformerContainer
    {
        void Register<TClass>(Type type) where TClass : IValueTransformer;
        bool TransformerExists(Type type, IValueType valueType = null);
    }
}

namespace Valnonex.DWP.Workflows.Contracts.Xaml.Transformation
{
    /// <summary>A workflow variable that holds an action's output.</summary>
    public class OutputVariable
    {
        public string ActionId { get; set; }
        public string PropertyName { get; set; }
        public Variable Variable { get; set; }

        /// <summary>The actions (id) whose property (name) reads the variable.</summary>
        public Dictionary<string, string> UsedByActions { get; } = new Dictionary<string, string>();
    }
}

namespace Valnonex.DWP.Workflows.Contracts.Variables
{
    /// <summary>A value type that can tell the workflow variables it reads.</summary>
    public interface IVariableTypeGetter
    {
        IEnumerable<DynamicVariableValueType> GetVariables();
    }
}

namespace Valnonex.DWP.Workflows.Contracts.Xaml.Transformation
{
    using System.Reflection;

    /// <summary>A settable property of an activity instance.</summary>
    public class ActivityPropertyDescriptor
    {
        public ActivityPropertyDescriptor(Activity activity, PropertyInfo propertyInfo)
        {
            Activity = activity;
            PropertyInfo = propertyInfo;
        }

        public Activity Activity { get; }

        public PropertyInfo PropertyInfo { get; }

        public void SetValue(object value) => PropertyInfo.SetValue(Activity, value);
    }

    public static class ActivityDescriptorPropertyExtractor
    {
        /// <summary>The public instance properties of the activity that can be set.</summary>
        public static IEnumerable<ActivityPropertyDescriptor> ExtractProperties(Activity activity) =>
            activity.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanWrite && p.GetIndexParameters().Length == 0)
                .Select(p => new ActivityPropertyDescriptor(activity, p))
                .ToList();
    }
}
