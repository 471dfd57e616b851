namespace Valnonex.Workflows.Activities.Design.Controls.PlaceHolderRichEditor.DynamicTable
{
    /// <summary>
    /// A .NET format string for a column's values and an example of its output.
    /// </summary>
    public class DynamicColumnFormat
    {
        public DynamicColumnFormat()
        {
        }

        public DynamicColumnFormat(string format, string example)
        {
            Format = format;
            Example = example;
        }

        public string Format { get; set; }

        public string Example { get; set; }
    }
}
