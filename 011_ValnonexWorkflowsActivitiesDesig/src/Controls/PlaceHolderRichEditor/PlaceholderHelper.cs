/*
 * Builds a bordered, styled text chip for a placeholder and inserts it inline into the editor's
 * rich text. PlaceholderStyle carries the shown text, the stored value and the look, and
 * InsertPlaceholder copies these onto a TextBlock wrapped in a Border. The chip is sized before
 * insertion, and the editor layout is refreshed afterwards.
 */
using Valnonex.Workflows.Activities.Common.Data.PlaceHolder;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Valnonex.Workflows.Activities.Design.Controls.PlaceHolderRichEditor
{
    internal static class PlaceholderHelper
    {
        public static void InsertPlaceholder(PlaceHolderRichEditor editor, PlaceholderStyle placeHolderStyle)
        {
            // DisplayValue is what the user sees, while Value is kept in Tag so it stays attached
            // to the chip.
            var container = new TextBlock()
            {
                Text = placeHolderStyle.DisplayValue,
                Tag = placeHolderStyle.Value,
                FontSize = placeHolderStyle.FontSize,
                Background = placeHolderStyle.Background,
                Foreground = placeHolderStyle.Foregeround,
                FontFamily = placeHolderStyle.FontFamily,
                FontWeight = placeHolderStyle.FontWeight,
                FontStyle = placeHolderStyle.FontStyle,
                TextDecorations = placeHolderStyle.TextDecoration
            };

            var border = new Border();
            border.BorderThickness = new Thickness(1);
            border.BorderBrush = Brushes.Gray;
            border.Background = placeHolderStyle.PlaceHolderBackground;
            border.Padding = new Thickness(2, 2, 2, 2);
            border.Child = container;

            // Infinite measure lets the text take its natural width without wrapping. The border's
            // DesiredSize then adds 1 unit of border and 2 of padding on each side. For example,
            // text of 40x16 gives a border of 46x22.
            container.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            container.Arrange(new Rect(container.DesiredSize));

            border.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

            // The extra unit of width makes the container 47x22 in that example, and the same size
            // is set on both the container and its Width and Height.
            var size = new Size(border.DesiredSize.Width + 1, border.DesiredSize.Height);
            var uiContainer = new CopyableInlineUIContainer(border, size);
            uiContainer.Width = size.Width;
            uiContainer.Height = size.Height;

            editor.richEditor.InsertInline(uiContainer);
            editor.richEditor.UpdateEditorLayout();
        }
    }

    public class PlaceholderStyle
    {
        public PlaceholderStyle(string displayValue, string value)
        {
            DisplayValue = displayValue;
            Value = value;
        }

        /// <summary>
        /// The two-argument constructor sets only the text and value, leaving every style property
        /// at its default.
        /// </summary>
        public PlaceholderStyle(string displayValue, string value, bool isItalic, bool isBold, bool isUnderline, double fontSize, FontFamily fontFamily, Brush background, Brush foregeround, Brush placeHolderBackground) : this(displayValue, value)
        {
            FontSize = fontSize;
            Background = background;
            Foregeround = foregeround;
            FontFamily = fontFamily;
            // The bool flags map to WPF's Bold/Normal weights and Italic/Normal styles.
            FontWeight = isBold ? FontWeights.Bold : FontWeights.Normal;
            FontStyle = isItalic ? FontStyles.Italic : FontStyles.Normal;
            PlaceHolderBackground = placeHolderBackground;

            // TextDecoration stays null when no underline is asked for.
            if (isUnderline)
                TextDecoration = TextDecorations.Underline;
        }

        public string DisplayValue { get; set; }

        public string Value { get; set; }

        public double FontSize { get; set; }

        public Brush Background { get; set; }

        public Brush Foregeround { get; set; }

        public Brush PlaceHolderBackground { get; set; }

        public FontFamily FontFamily { get; set; }

        public FontWeight FontWeight { get; set; }

        public FontStyle FontStyle { get; set; }

        public TextDecorationCollection TextDecoration { get; set; }
    }
}
