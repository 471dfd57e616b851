/*
 * Root of the cell tree that GenerateControl places controls into: the grid holds rows and each
 * row holds cells. ToJsonObject turns the tree into plain JSON for the cells-definition property.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Valnonex.Pandora.BizLogic.ContentWidget.LayoutGenerator
{
    public class LayoutGrid : LayoutGridCell
    {
        /// <summary>
        /// Private, but serialized through JsonProperty.
        /// </summary>
        [JsonProperty]
        private List<LayoutGridRow> SubCells;
        
        [JsonIgnore]
        public IEnumerable<LayoutGridRow> Rows => SubCells;
        
        /// <summary>
        /// Hardcoded value for inner Angular Control
        /// </summary>
        [JsonProperty]
        private readonly int __type;
        
        [JsonIgnore]
        public int Type => __type;

        public LayoutGrid(LayoutGridFlex flexOption)
        {
	        SubCells = new List<LayoutGridRow>();
	        SetDirection(LayoutGridDirection.None);
	        FlexOption = flexOption;
	        // Every grid serializes __type as 15.
	        __type = 15;
        }

        public LayoutGrid() : this(LayoutGridFlex.Flex)
        {
        }

        public LayoutGridRow AddRow(LayoutGridFlex flexOption = LayoutGridFlex.Flex)
        {
	        var row = new LayoutGridRow(flexOption);
	        SubCells.Add(row);
	        return row;
        }

        /// <summary>
        /// Round-trips through a string, so the result is an untyped Json.NET token tree that
        /// includes the private fields.
        /// </summary>
        public object ToJsonObject() => JsonConvert.DeserializeObject(JsonConvert.SerializeObject(this));
    }
}
