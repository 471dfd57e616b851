/*
 * Holds the settings of an HTML export and renders its colors as a style sheet. The settings are a
 * title, flags, column names for query and hierarchy output, and a set of colors. Each color
 * starts with a fixed RGB default and carries a DisplayName for property editors, while
 * Browsable(false) hides the non-color settings other than Title from them. ToCssList builds one
 * rule per entry from the current property values, turning each color into text through its ToCss
 * extension, and ToCss combines those entries into one block. All members are virtual, so a
 * subclass can change the defaults or the rules.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Web;
using talnerex.SPS.DataLayer.Schema.Internal;
using System.Drawing;

namespace Valnonex.CUSTUtility.Core
{
    [Serializable]
    public class HtmlExportDescriptor
    {
        /// <summary>
        /// Title is the only non-color setting left visible to property grids.
        /// </summary>
        [DisplayName("Title")]
        public virtual string Title { get; set; }

        [DisplayName("Show Query")]
        [Browsable(false)]
        public virtual bool HasQuery { get; set; } = false;

        [DisplayName("Hierarchy")]
        [Browsable(false)]
        public virtual bool HasHierarchy { get; set; } = false;

        [DisplayName("Section Column")]
        [Browsable(false)]
        public virtual string Section { get; set; }

        [DisplayName("ID Column")]
        [Browsable(false)]
        public virtual string Id { get; set; }

        [DisplayName("Parent Column")]
        [Browsable(false)]
        public virtual string Parent { get; set; }

        [DisplayName("Name Column")]
        [Browsable(false)]
        public virtual string Name { get; set; }

        /// <summary>
        /// Page background, used by the body rule.
        /// </summary>
        [DisplayName("Back-color")]
        public virtual Color Background { get; set; } = Color.FromArgb(0xF6, 0xFF, 0xFF);
        /// <summary>
        /// Shared by the .caption rule and both .typeinfo rules.
        /// </summary>
        [DisplayName("Caption Back-color")]
        public virtual Color CaptionBackground { get; set; } = Color.FromArgb(0xFF, 0xFF, 0xFF);
        /// <summary>
        /// Text color for the .typeinfo header and data cells.
        /// </summary>
        [DisplayName("Data-Type Info-color")]
        public virtual Color DataTypeInfo { get; set; } = Color.FromArgb(0xAA, 0xBB, 0xCC);
        /// <summary>
        /// Text color of the .null class.
        /// </summary>
        [DisplayName("NULL-Value-color")]
        public virtual Color NullValue { get; set; } = Color.FromArgb(0xBB, 0xCC, 0xDD);
        /// <summary>
        /// Odd and even sections and rows each have fore and back colors. Section rows use
        /// .section_odd or .section_even, and data rows use .row_odd, .row_alt_odd, .row_even or
        /// .row_alt_even.
        /// </summary>
        [DisplayName("Odd Section Fore-color")]
        public virtual Color OddSectionFore { get; set; } = Color.FromArgb(0xFE, 0xFE, 0xFE);
        [DisplayName("Odd Section Back-color")]
        public virtual Color OddSectionBack { get; set; } = Color.FromArgb(0x99, 0xBB, 0xEE);
        [DisplayName("Odd Row Fore-color")]
        public virtual Color OddRowFore { get; set; } = Color.FromArgb(0x01, 0x01, 0x01);
        [DisplayName("Odd Row Back-color")]
        public virtual Color OddRowBack { get; set; } = Color.FromArgb(0xFE, 0xFE, 0xFE);
        [DisplayName("Odd Alternative Row Fore-color")]
        public virtual Color OddAlternativeRowFore { get; set; } = Color.FromArgb(0x01, 0x01, 0x01);
        [DisplayName("Odd Alternative Row Back-color")]
        public virtual Color OddAlternativeRowBack { get; set; } = Color.FromArgb(0xFE, 0xFE, 0xFE);
        [DisplayName("Even Section Fore-color")]
        public virtual Color EvenSectionFore { get; set; } = Color.FromArgb(0xFE, 0xFE, 0xFE);
        [DisplayName("Even Section Back-color")]
        public virtual Color EvenSectionBack { get; set; } = Color.FromArgb(0x99, 0xBB, 0xEE);
        [DisplayName("Even Row Fore-color")]
        public virtual Color EvenRowFore { get; set; } = Color.FromArgb(0x01, 0x01, 0x01);
        [DisplayName("Even Row Back-color")]
        public virtual Color EvenRowBack { get; set; } = Color.FromArgb(0xFE, 0xFE, 0xFE);
        [DisplayName("Even Alternative Row Fore-color")]
        public virtual Color EvenAlternativeRowFore { get; set; } = Color.FromArgb(0x01, 0x01, 0x01);
        [DisplayName("Even Alternative Row Back-color")]
        public virtual Color EvenAlternativeRowBack { get; set; } = Color.FromArgb(0xFE, 0xFE, 0xFE);
        /// <summary>
        /// Border color of every th and td, also repeated in the .caption and .typeinfo rules.
        /// </summary>
        [DisplayName("Table-grid color")]
        public virtual Color Grid { get; set; } = Color.FromArgb(0x99, 0xAA, 0xBB);
        /// <summary>
        /// Background and border of the .hier class.
        /// </summary>
        [DisplayName("Hierarchy Back-color")]
        public virtual Color HierarchyBack { get; set; } = Color.FromArgb(0xFF, 0xFF, 0xEE);
        [DisplayName("Hierarchy Border-color")]
        public virtual Color HierarchyBorder { get; set; } = Color.FromArgb(0x99, 0x99, 0x77);
        /// <summary>
        /// Background and border of pre blocks.
        /// </summary>
        [DisplayName("PRE Back-color")]
        public virtual Color PreBack { get; set; } = Color.FromArgb(0xEE, 0xF6, 0xFF);
        [DisplayName("PRE Border-color")]
        public virtual Color PreBorder { get; set; } = Color.FromArgb(0xDD, 0xE6, 0xFF);

        /// <summary>
        /// Each entry is one complete CSS rule. Values are read at call time, so changed properties
        /// show up on the next call. The base font, collapsed borders and cell padding come first,
        /// then the class rules for null values, pre blocks, hierarchy, captions, type info,
        /// sections and rows.
        /// </summary>
        public virtual string[] ToCssList() => new[] {
            @"body, table { font: 9.5pt Arial; }",
            @"body { background: " + Background.ToCss() + "; }",
            @"table { border-collapse: collapse; empty-cells: show; }",
            @"th,td { text-align: left; padding: 0px 4px 0px 4px; border: 1px solid " + Grid.ToCss() + "; }",
            @".null { color: " + NullValue.ToCss() + "; }",

            @"pre { background: " + PreBack.ToCss() + "; border: 1px solid " + PreBorder.ToCss() + "; padding: 5px; }",
            @".hier { background: " + HierarchyBack.ToCss() + "; border: 1px solid " + HierarchyBorder.ToCss() + "; padding: 0px 3px 0px 3px; }",

            @".caption th, .caption td { background: " + CaptionBackground.ToCss() + "; border: 1px solid " + Grid.ToCss() + "; padding: 0px 3px 0px 3px; }",
            @".typeinfo th { background: " + CaptionBackground.ToCss() + "; border: 1px solid " + Grid.ToCss() + "; color: " + DataTypeInfo.ToCss() + "; padding: 0px 3px 0px 3px; }",
            @".typeinfo td { background: " + CaptionBackground.ToCss() + "; border: 1px solid " + Grid.ToCss() + "; color: " + DataTypeInfo.ToCss() + "; padding: 0px 3px 0px 3px; }",

            @".section_odd th, .section_odd td { /* font-weight: bold; */ background: " + OddSectionBack.ToCss() + "; color: " + OddSectionFore.ToCss() + "; }",
            @".section_even th, .section_even td { /* font-weight: bold; */ background: " + EvenSectionBack.ToCss() + "; color: " + EvenSectionFore.ToCss() + "; }",

            @".row_odd th, .row_odd td { background: " + OddRowBack.ToCss() + "; color: " + OddRowFore.ToCss() + "; }",
            @".row_alt_odd th, .row_alt_odd td { background: " + OddAlternativeRowBack.ToCss() + "; color: " + OddAlternativeRowFore.ToCss() + "; }",

            @".row_even th, .row_even td { background: " + EvenRowBack.ToCss() + "; color: " + EvenRowFore.ToCss() + "; }",
            @".row_alt_even th, .row_alt_even td { background: " + EvenAlternativeRowBack.ToCss() + "; color: " + EvenAlternativeRowFore.ToCss() + "; }",
        };

        /// <summary>
        /// The entries from ToCssList go through Join with NewLine as the separator, and one
        /// NewLine is added before and after the result.
        /// </summary>
        public virtual string ToCss()
        {
            return Environment.NewLine + ToCssList().Join(Environment.NewLine, StringSplitOptions.None) + Environment.NewLine;
        }

    }
}
