/*
 * Describes one data model parameter: a path, a name, an expression and a variable name, each
 * mapped to a camelCase JSON key.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace Valnonex.Pandora.Contracts.ContentWidget.Layout;

public class DataModelParameter : IDataModelItem
{
    [JsonProperty(PropertyName = "path")] public string Path { get; set; }

    [JsonProperty(PropertyName = "name")] public string Name { get; set; }

    [JsonProperty(PropertyName = "expression")] public string Expression { get; set; }

    [JsonProperty(PropertyName = "varName")]
    public string VarName { get; set; }

    /// <summary>
    /// Nullable with a null default, so an unset flag stays distinct from an explicit true or
    /// false.
    /// </summary>
    [DefaultValue(null)]
    [JsonProperty(PropertyName = "watchable")]
    public bool? Watchable { get; set; }
}
