namespace Valnonex.Workflows.Activities.Design.Controls.PlaceHolderRichEditor.DynamicTable.ViewModel
{
    /// <summary>
    /// A font size offered in the cell editors; FontSize is the pixel size the editor renders.
    /// Two entries are equal when their pixel sizes are.
    /// </summary>
    public class FontSizeViewModel
    {
        public FontSizeViewModel(double size, double fontSize)
            : this(new CellFontSize(size, fontSize))
        {
        }

        public FontSizeViewModel(CellFontSize model)
        {
            Model = model ?? new CellFontSize();
        }

        public CellFontSize Model { get; }

        public double Size => Model.Size;

        public double FontSize => Model.FontSize;

        public override bool Equals(object obj)
        {
            return obj is FontSizeViewModel other && other.FontSize == FontSize;
        }

        public override int GetHashCode()
        {
            return FontSize.GetHashCode();
        }

        public override string ToString()
        {
            return Size.ToString(System.Globalization.CultureInfo.CurrentCulture);
        }
    }
}
