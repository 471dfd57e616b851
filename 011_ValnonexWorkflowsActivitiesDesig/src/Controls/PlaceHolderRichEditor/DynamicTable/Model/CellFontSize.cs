namespace Valnonex.Workflows.Activities.Design.Controls.PlaceHolderRichEditor.DynamicTable
{
    /// <summary>
    /// A font size in points and the same size in pixels (96/72 pixels per point), which is
    /// what the editor renders.
    /// </summary>
    public class CellFontSize
    {
        public CellFontSize()
        {
        }

        public CellFontSize(double size, double fontSize)
        {
            Size = size;
            FontSize = fontSize;
        }

        public double Size { get; set; }

        public double FontSize { get; set; }
    }
}
