/*
 * Holds the text and look of one dynamic table cell. It keeps WPF font values for the editor and,
 * beside them, strings and colors that XML serialization can write. The constructors set default
 * styling and take an optional shared font size. Clone gives a shallow copy with its own
 * CellFontSize.
 */
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;

namespace Valnonex.Workflows.Activities.Design.Controls.PlaceHolderRichEditor.DynamicTable
{
    /// <summary>
    /// Text and style of a header or data cell of a dynamic table column. WPF values are not
    /// serialized; their string forms (…Str) and colors are.
    /// </summary>
    public class DynamicCell
    {
        /// <summary>
        /// Defaults are black text on white, normal weight and normal style. The string forms are
        /// taken from the WPF values here, so a new cell serializes the same defaults.
        /// </summary>
        public DynamicCell()
        {
            FontWeight = FontWeights.Normal;
            FontWeightStr = FontWeight.ToString();
            FontStyle = FontStyles.Normal;
            FontStyleStr = FontStyle.ToString();
            Foreground = Colors.Black;
            Background = Colors.White;
        }

        public DynamicCell(CellFontSize cellFontSize)
            : this()
        {
            CellFontSize = cellFontSize;
            // A null font size leaves CellFontSize null and FontSize at 0.
            FontSize = cellFontSize?.FontSize ?? 0;
        }

        public string Value { get; set; }

        public CellFontSize CellFontSize { get; set; }

        public double FontSize { get; set; }

        [XmlIgnore]
        public FontWeight FontWeight { get; set; }

        public string FontWeightStr { get; set; }

        [XmlIgnore]
        public FontStyle FontStyle { get; set; }

        public string FontStyleStr { get; set; }

        [XmlIgnore]
        public TextDecorationCollection TextDecoration { get; set; }

        [XmlIgnore]
        public FontFamily FontFamily { get; set; }

        public string FontFamilyStr { get; set; }

        public Color Foreground { get; set; }

        public Color Background { get; set; }

        public DynamicCell Clone()
        {
            // MemberwiseClone copies the values and shares any references. CellFontSize is then
            // replaced with a new instance, so changing the clone's size leaves this cell's size
            // as it was.
            var clone = (DynamicCell)MemberwiseClone();
            clone.CellFontSize = CellFontSize == null ? null : new CellFontSize(CellFontSize.Size, CellFontSize.FontSize);
            return clone;
        }
    }
}
