/*
 * Holds one named filter parameter and, on deserialization, converts its Value to match the
 * declared AttributeType instead of leaving a raw JSON value. Reading loads the whole JSON object
 * and populates a new instance. It then sends Value through the list parsers when it is an array
 * and through the scalar parsers otherwise; types without a parser keep the raw value. Writing
 * emits the same three fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Valnonex.Contracts.Platform.Schema.DataContracts;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Valnonex.Pandora.Contracts.DataQuery
{
    [JsonConverter(typeof(QueryFilterParameterConverter))]
    public class QueryFilterParameter
    {
        public string Name { get; set; }
        public object Value { get; set; }
        public AttributeType Type { get; set; }
        
        public class QueryFilterParameterConverter : JsonConverter<QueryFilterParameter>
        {
            public override QueryFilterParameter ReadJson(JsonReader reader, Type objectType,
                                                          QueryFilterParameter existingValue, bool hasExistingValue,
                                                          JsonSerializer serializer)
            {
                // Populate fills the fresh instance without going back through this converter.
                // Value is left as whatever Json.NET produced for an object-typed property, such
                // as a JArray, string or long.
                var jObject = JObject.Load(reader);
                var target = new QueryFilterParameter();
                serializer.Populate(jObject.CreateReader(), target);

                target.Value = GetCorrectlyTypedParameterValue(target);

                return target;
            }

            public override bool CanWrite => true;

            /// <summary>
            /// Writes Name, Value and Type as a plain object, so the serializer does not come back
            /// to this converter.
            /// </summary>
            public override void WriteJson(JsonWriter writer, QueryFilterParameter value, JsonSerializer serializer)
            {
                serializer.Serialize(writer, new { value.Name, value.Value, value.Type });
            }
            
            private object GetCorrectlyTypedParameterValue(QueryFilterParameter parameter)
            {
                var val = parameter.Value;

                // A JSON array, or the literal string "[]", counts as a list. "[]" becomes an
                // empty JArray, so for Integer it yields an empty int[]. A list whose Type has no
                // list parser is returned unchanged.
                if (val is JArray || val as string == "[]")
                {
                    return _supportedListTypeParsers.TryGetValue(parameter.Type, out var f)
                               ? f((val as JArray) ?? new JArray())
                               : parameter.Value;
                }

                return _supportedTypeParsers.TryGetValue(parameter.Type, out var func)
                           ? func(parameter.Value)
                           : parameter.Value;
            }

            /// <summary>
            /// Each parser maps every element, so one bad item fails the whole list. Integer uses
            /// int.Parse, which throws on non-numeric or out-of-range text; ID throws
            /// FormatException on non-Guid text; DateTime uses the JToken explicit conversion.
            /// </summary>
            private readonly Dictionary<AttributeType, Func<JArray, object>> _supportedListTypeParsers = new Dictionary
                <AttributeType, Func<JArray, object>>
            {
                {AttributeType.String, x => x.Select(y => y.ToString()).ToArray()},
                {AttributeType.Integer, x => x.Select(y => int.Parse(y.ToString())).ToArray()},
                {AttributeType.ID, x => x.Select(y => new Guid(y.ToString())).ToArray()},
                {AttributeType.DateTime, x => x.Select(y => (DateTime)y).ToArray()}
            };

            /// <summary>
            /// Only ID has a scalar parser. Null or empty text becomes null, parseable Guid text
            /// becomes a Guid, and anything else, e.g. "abc", stays as it came.
            /// </summary>
            private readonly Dictionary<AttributeType, Func<object, object>> _supportedTypeParsers = new Dictionary
                <AttributeType, Func<object, object>>
            {
                {
                    AttributeType.ID, o => o == null || o.ToString() == string.Empty
                                               ? null
                                               : Guid.TryParse(o.ToString(), out var guid)
                                                   ? guid
                                                   : o
                }
            };
        }
    }
}
