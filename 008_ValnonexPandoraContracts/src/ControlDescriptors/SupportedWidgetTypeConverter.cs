/*
 * Json.NET converter that writes SupportedWidgetType as its integer value and reads an integer
 * back into the enum; a JSON null reads as null.
 */
using System;
using Newtonsoft.Json;

namespace Valnonex.Pandora.Contracts.ControlDescriptors {
    public class SupportedWidgetTypeConverter : JsonConverter {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
            serializer.Serialize(writer, (int)value);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
            if (reader.TokenType == JsonToken.Null)
                return null;

            return (SupportedWidgetType)serializer.Deserialize<int>(reader);
        }

        public override bool CanConvert(Type objectType) {
            // Unwraps Nullable<>, so both SupportedWidgetType and SupportedWidgetType? use this
            // converter.
            return (Nullable.GetUnderlyingType(objectType) ?? objectType) == typeof(SupportedWidgetType);
        }
    }
}
