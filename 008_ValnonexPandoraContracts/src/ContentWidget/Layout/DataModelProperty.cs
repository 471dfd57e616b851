/*
 * Describes one data model property, including its parameters, type, edit mode and whether it is
 * an array, and derives a dotted property path from its other values.
 */
using Newtonsoft.Json;

namespace Valnonex.Pandora.Contracts.ContentWidget.Layout;

public class DataModelProperty : IDataModelItem
{
    public DataModelParameter[] Parameters { get; set; }
    public string Path { get; set; }

    /// <summary>
    /// Full path for nested properties
    /// </summary>
    public string ParentPath { get; set; }

    public string Name { get; set; }

    public string Expression { get; set; }

    public string ReferenceName { get; set; }

    /// <summary>
    /// Left out of JSON because it is computed from Path, ParentPath and Name.
    /// </summary>
    [JsonIgnore]
    public string PropertyPath
    {
        get
        {
            // An explicit Path wins; otherwise ParentPath "order" with Name "total" gives
            // "order.total", and an empty ParentPath gives just Name.
            if (!string.IsNullOrEmpty(Path))
            {
                return Path;
            }

            return string.IsNullOrEmpty(ParentPath) ? Name : $"{ParentPath}.{Name}";
        }
    }
    public string Type { get; set; }

    public int EditMode { get; set; }
    public bool IsArray { get; set; }
}
