/*
 * Holds a data model extension's properties, extra properties and sources, plus an entity name
 * serialized under the JSON key "entityName".
 */
using System;
using Newtonsoft.Json;

namespace Valnonex.Pandora.Contracts.ContentWidget.Layout;

public class DataModelExtension
{
    public DataModelExtension()
    {
        // All three arrays start empty rather than null, so they can be enumerated before anything
        // assigns them.
        Properties = Array.Empty<DataModelProperty>();
        ExtraProperties = Array.Empty<DataModelProperty>();
        Sources = Array.Empty<DataModelSource>();
    }

    public DataModelProperty[] Properties { get; set; }
    public DataModelProperty[] ExtraProperties { get; set; }

    public DataModelSource[] Sources { get; set; }

    [JsonProperty(PropertyName = "entityName")]
    public string EntityName { get; set; }
}
