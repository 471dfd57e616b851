using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes;

namespace Valnonex.DWP.Workflows.Contracts
{
    /// <summary>
    /// A typed property value of the flow document: a static value, a reference to an action's output
    /// (dynamic object), a variable, an expression or a condition.
    /// </summary>
    public interface IValueType
    {
        List<string> EntityNames { get; }
    }
}

namespace Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes
{
    /// <summary>
    /// The JSON form of a value type: an object whose "Kind" names the class (Static, DynamicObject,
    /// DynamicVariable, Expression, Tree, Condition); the other members are the class's properties.
    /// </summary>
    public abstract class ValueTypeBase : IValueType, Variables.IVariableTypeGetter
    {
        public string Kind => GetType().Name.Replace("ValueType", "");

        public List<string> EntityNames { get; set; } = new List<string>();

        /// <summary>The variables the value reads (none for most kinds).</summary>
        public virtual IEnumerable<DynamicVariableValueType> GetVariables() => Enumerable.Empty<DynamicVariableValueType>();
    }

    public class StaticObjectValueType : ValueTypeBase
    {
        public object Value { get; set; }

        public ParameterDataType Type { get; set; }
    }

    /// <summary>A reference to an output property (BaseId) of an action, followed along schema relations (RelationIds).</summary>
    public class DynamicObjectValueType : ValueTypeBase
    {
        public string ActionId { get; set; }

        public string BaseId { get; set; }

        /// <summary>The types (configuration items) of the referenced objects.</summary>
        public List<string> BaseCIs { get; set; } = new List<string>();

        public List<Guid> RelationIds { get; set; } = new List<Guid>();

        public List<DynamicObjectValueItem> Items { get; set; } = new List<DynamicObjectValueItem>();

        /// <summary>The class the relation chain ends in (its last item), else the first entity name.</summary>
        public string GetRelationClassName() => Items?.LastOrDefault()?.ClassName ?? EntityNames?.FirstOrDefault();
    }

    /// <summary>A workflow variable (an output of an earlier step) read through an argument.</summary>
    public class DynamicVariableValueType : DynamicObjectValueType
    {
        public string Variable { get; set; }

        public string VariableProperty { get; set; }

        public string AssignVariable { get; set; }

        [JsonIgnore]
        public Type VariableType { get; set; } = typeof(string);

        public override IEnumerable<DynamicVariableValueType> GetVariables() => new[] { this };
    }

    public class DynamicObjectValueItem
    {
        public Guid Id { get; set; }
        public string ClassName { get; set; }
    }

    /// <summary>An expression built of values (text with inserted references).</summary>
    public class ExpressionValueType : ValueTypeBase
    {
        public string Expression { get; set; }

        public bool IsStaticValue { get; set; }

        [JsonConverter(typeof(ValueTypeListConverter))]
        public List<IValueType> Values { get; set; } = new List<IValueType>();

        public List<ExpressionValueMember> Members { get; set; } = new List<ExpressionValueMember>();

        public List<ExpressionValueMember> ToExpressionValueMembers() => Members ?? new List<ExpressionValueMember>();

        public override IEnumerable<DynamicVariableValueType> GetVariables() =>
            Values.OfType<ValueTypeBase>().Concat(ToExpressionValueMembers().Select(m => m.Value).OfType<ValueTypeBase>()).SelectMany(v => v.GetVariables());
    }

    /// <summary>Several values of one property.</summary>
    public class ExpressionTreeValueType : ValueTypeBase
    {
        [JsonConverter(typeof(ValueTypeListConverter))]
        public List<IValueType> Values { get; set; } = new List<IValueType>();
    }

    /// <summary>A condition (group of comparisons).</summary>
    public class ConditionValueType : ValueTypeBase
    {
        public Conditional.ConditionGroup Group { get; set; } = new Conditional.ConditionGroup();

        public static explicit operator Conditional.ConditionGroup(ConditionValueType value) => value?.Group;

        /// <summary>Calls the function for each comparison's expression and returns the results.</summary>
        public T[] CallActionFunction<T>(Func<ExpressionValueType, T> function) =>
            Group.GetConditions().SelectMany(c => new[] { c.Left, c.Right }).Where(e => e != null).Select(function).ToArray();

        /// <summary>The action references used by the condition's comparisons.</summary>
        public List<DynamicObjectValueType> ToDynamicValues() =>
            Group.GetConditions().SelectMany(c => new[] { c.Left, c.Right }).Where(e => e != null)
                .SelectMany(e => e.Values.OfType<DynamicObjectValueType>()).ToList();
    }

    public static class ValueTypeExtensions
    {
        private static readonly Dictionary<string, Type> Kinds = new[]
        {
            typeof(StaticObjectValueType), typeof(DynamicVariableValueType), typeof(DynamicObjectValueType),
            typeof(ExpressionValueType), typeof(ExpressionTreeValueType), typeof(ConditionValueType)
        }.ToDictionary(t => t.Name.Replace("ValueType", ""), StringComparer.OrdinalIgnoreCase);

        /// <summary>Reads one value type from its JSON object; null when the kind is unknown.</summary>
        public static IValueType ParseValueType(JToken token) =>
            token is JObject o && Kinds.TryGetValue((string)o["Kind"] ?? "", out var type) ? (IValueType)o.ToObject(type) : null;

        /// <summary>
        /// The value types of a stored property value: a placeholder text, a JSON object or array of value types,
        /// or a placeholder array.
        /// </summary>
        public static List<IValueType> ToValueTypes(this object value)
        {
            switch (value)
            {
                case null:
                    return new List<IValueType>();
                case IValueType valueType:
                    return new List<IValueType> { valueType };
                case JArray array:
                    return array.SelectMany(t => t.Type == JTokenType.String ? ToValueTypes((string)t) : new List<IValueType> { ParseValueType(t) })
                        .Where(v => v != null).ToList();
                case JObject obj:
                    return new List<IValueType> { ParseValueType(obj) }.Where(v => v != null).ToList();
            }
            var text = value.ToString().Trim();
            if (Placeholders.PlaceholderExtensions.ContainsValuePlaceholder(text))
                return Placeholders.PlaceholderExtensions.GetValuePlaceholders(text).Select(p => p.ToValueType()).Where(v => v != null).ToList();
            if (text.StartsWith("[") || text.StartsWith("{"))
            {
                try
                {
                    return ToValueTypes(JToken.Parse(text));
                }
                catch (JsonException)
                {
                }
            }
            return new List<IValueType>();
        }

        public static IEnumerable<T> ToValueTypes<T>(this object value) where T : class, IValueType => value.ToValueTypes().OfType<T>();

        public static IValueType ToValueType(this object value) => value.ToValueTypes().FirstOrDefault();
    }

    internal class ValueTypeListConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(List<IValueType>);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) =>
            reader.TokenType == JsonToken.Null ? new List<IValueType>() : JArray.Load(reader).Select(ValueTypeExtensions.ParseValueType).Where(v => v != null).ToList();

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteStartArray();
            foreach (var item in (List<IValueType>)value)
                JObject.FromObject(item).WriteTo(writer);
            writer.WriteEndArray();
        }
    }
}

namespace Valnonex.DWP.Workflows.Contracts.DataContracts.Actions
{
    /// <summary>One member of an expression: a value with its place in the expression text.</summary>
    public class ExpressionValueMember
    {
        public string Key { get; set; }

        [JsonIgnore]
        public IValueType Value { get; set; }

        [JsonProperty("Value")]
        private JToken ValueJson
        {
            get => Value == null ? null : JObject.FromObject(Value);
            set => Value = ValueTypeExtensions.ParseValueType(value);
        }
    }
}

namespace Valnonex.DWP.Workflows.Contracts.Transformation.Placeholders
{
    /// <summary>
    /// A value placeholder in a stored property value: "{{" + the JSON of a value type + "}}".
    /// </summary>
    public class ValuePlaceholder
    {
        public const string Start = "{{";
        public const string End = "}}";

        public ValuePlaceholder(string json)
        {
            Json = json;
        }

        public string Json { get; }

        public IValueType ToValueType() => ValueTypeExtensions.ParseValueType(JToken.Parse(Json)) ?? throw new FormatException("Unknown value type: " + Json);

        public override string ToString() => Start + Json + End;
    }

    public static class PlaceholderExtensions
    {
        public static bool ContainsValuePlaceholder(this string value) =>
            value != null && value.IndexOf(ValuePlaceholder.Start, StringComparison.Ordinal) >= 0 && value.IndexOf(ValuePlaceholder.End, StringComparison.Ordinal) > 0;

        /// <summary>All placeholders in the text ("{{" JSON object "}}"), in order.</summary>
        public static List<ValuePlaceholder> GetValuePlaceholders(this string value)
        {
            var result = new List<ValuePlaceholder>();
            var start = value?.IndexOf(ValuePlaceholder.Start, StringComparison.Ordinal) ?? -1;
            while (start >= 0)
            {
                var end = FindJsonEnd(value, start + ValuePlaceholder.Start.Length);
                if (end < 0 || string.CompareOrdinal(value, end + 1, ValuePlaceholder.End, 0, ValuePlaceholder.End.Length) != 0)
                    break;
                result.Add(new ValuePlaceholder(value.Substring(start + ValuePlaceholder.Start.Length, end + 1 - start - ValuePlaceholder.Start.Length)));
                start = value.IndexOf(ValuePlaceholder.Start, end + 1 + ValuePlaceholder.End.Length, StringComparison.Ordinal);
            }
            return result;
        }

        /// <summary>Index of the brace that closes the JSON object starting at <paramref name="index"/>; -1 when none.</summary>
        private static int FindJsonEnd(string text, int index)
        {
            if (index >= text.Length || text[index] != '{')
                return -1;
            var depth = 0;
            var inString = false;
            for (var i = index; i < text.Length; i++)
            {
                var c = text[i];
                if (inString)
                {
                    if (c == '\\') i++;
                    else if (c == '"') inString = false;
                }
                else if (c == '"') inString = true;
                else if (c == '{') depth++;
                else if (c == '}' && --depth == 0) return i;
            }
            return -1;
        }

        /// <summary>The first placeholder of the text; null when it has none.</summary>
        public static ValuePlaceholder GetValuePlaceholder(this string value) => value.GetValuePlaceholders().FirstOrDefault();

        /// <summary>The text as a placeholder: its first placeholder, or the whole text taken as JSON.</summary>
        public static ValuePlaceholder ToValuePlaceholder(this string value) => value.GetValuePlaceholder() ?? new ValuePlaceholder(value);
    }
}
