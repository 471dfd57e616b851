/*
 * Turns JSON declared as ContentWidgetTemplateBase into one of two concrete types, chosen by
 * whether a WidgetType property is present. Writing hands the value back to the serializer
 * unchanged.
 */
#nullable disable
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

#nullable disable
namespace Valnonex.Pandora.Contracts
{
    public class ContentWidgetTemplateBaseConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof (ContentWidgetTemplateBase);
        }

        public override object ReadJson(
            JsonReader reader,
            Type objectType,
            object existingValue,
            JsonSerializer serializer)
        {
            // A JSON null returns null here, before JObject.Load is asked to read an object from a
            // null token.
            if (reader.TokenType == JsonToken.Null)
                return null;
            JObject json = JObject.Load(reader);
            // An object with a WidgetType key becomes ContentWidgetTemplateInfo and one without it
            // becomes ContentWidgetTemplateTransformation, so {"WidgetType":1} yields the Info
            // type. The JObject is turned back into text and parsed with default JsonConvert
            // settings rather than the passed serializer.
            return json[(object) "WidgetType"] == null ? (object) JsonConvert.DeserializeObject<ContentWidgetTemplateTransformation>(((object) json).ToString()) : (object) JsonConvert.DeserializeObject<ContentWidgetTemplateInfo>(((object) json).ToString());
        }

        public override bool CanWrite => true;

        public override void WriteJson(
            JsonWriter writer,
            object value,
            JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }
    }
}
