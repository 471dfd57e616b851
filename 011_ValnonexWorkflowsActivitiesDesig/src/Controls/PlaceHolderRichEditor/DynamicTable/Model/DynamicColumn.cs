using System;
using System.Xml.Serialization;
using Telerik.Windows.Documents.Layout;
using Valnonex.Contracts.Platform.Schema.DataContracts;

namespace Valnonex.Workflows.Activities.Design.Controls.PlaceHolderRichEditor.DynamicTable
{
    /// <summary>
    /// One column of a dynamic table: the query expression whose values fill it, its header,
    /// width, alignment and format.
    /// </summary>
    public class DynamicColumn : ICloneable
    {
        public DynamicColumn()
        {
            ColumnID = Guid.NewGuid();
            DynamicCellHeader = new DynamicCell();
            DynamicCellData = new DynamicCell();
        }

        /// <summary>
        /// A new column at the given position; in a full-width table it takes a flexible width
        /// (-1, automatic), otherwise 100 units.
        /// </summary>
        public DynamicColumn(int index, bool isWidth100, CellFontSize fontSize)
            : this(index, isWidth100 ? -1 : 100, isWidth100, fontSize)
        {
        }

        public DynamicColumn(int index, double width, bool isWidth100, CellFontSize fontSize)
            : this()
        {
            Index = index;
            Width = width;
            IsWidthFlexible = isWidth100;
            DynamicCellHeader = new DynamicCell(fontSize);
            DynamicCellData = new DynamicCell(fontSize);
        }

        public Guid ColumnID { get; set; }

        /// <summary>The column name the query gives this column: "Column" plus the index.</summary>
        public string DbColumnName => "Column" + Index;

        public int Index { get; set; }

        public double Width { get; set; }

        public bool IsWidthFlexible { get; set; }

        public string Alias { get; set; }

        public string Expression { get; set; }

        public AttributeType AttributeType { get; set; }

        [XmlIgnore]
        public Type ColumnType { get; set; }

        public RadTextAlignment Alignment { get; set; }

        public DynamicColumnFormat Format { get; set; }

        public DynamicCell DynamicCellHeader { get; set; }

        public DynamicCell DynamicCellData { get; set; }

        public object Clone()
        {
            var clone = (DynamicColumn)MemberwiseClone();
            clone.Format = Format == null ? null : new DynamicColumnFormat(Format.Format, Format.Example);
            clone.DynamicCellHeader = DynamicCellHeader?.Clone();
            clone.DynamicCellData = DynamicCellData?.Clone();
            return clone;
        }
    }
}
