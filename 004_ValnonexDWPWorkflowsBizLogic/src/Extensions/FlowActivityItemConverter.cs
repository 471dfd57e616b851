using System;
using Valnonex.DWP.Workflows.Contracts.Document;
using Valnonex.DWP.Workflows.Contracts.Document.ActivityItems;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

// ReSharper disable ArrangeObjectCreationWhenTypeEvident
namespace Valnonex.DWP.Workflows.BizLogic.Extensions
{
    /// <summary>
    /// Picks the concrete item class from the JSON "Name" value so derived properties get
    /// populated; an unknown or missing name gives a base FlowActivityItem.
    /// </summary>
    public class FlowActivityItemConverter : JsonConverter<FlowActivityItem>
    {
        public override FlowActivityItem ReadJson(JsonReader reader, Type objectType, Contracts.Document.FlowActivityItem existingValue, bool hasExistingValue,
            JsonSerializer serializer)
        {
            // The object is loaded into memory first so "Name" can be read before the target type
            // is chosen, and then it is read again to populate.
            var jo = JObject.Load(reader);
            var target = jo["Name"]?.Value<string>();

            FlowActivityItem model = target switch
            {
                "if_else" => new IfElseFlowActivityItem(),
                "Translate Text" => new TranslateActivityItem(),
                "Parallel Execution" => new ParallelFlowActivityItem(),
                "loop" => new ForEachActivityItem(),
                _ => new FlowActivityItem(),
            };

            serializer.Populate(jo.CreateReader(), model);
            return model;
        }

        /// <summary>
        /// Not called: CanWrite is false, so items are written by the serializer's default contract
        /// (calling the serializer for the same value here would reach this converter again).
        /// </summary>
        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, FlowActivityItem value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }
    }
}
