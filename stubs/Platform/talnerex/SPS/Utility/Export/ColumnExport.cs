// Stand-in for the application platform: how one column of a table goes into an exported sheet.
namespace talnerex.SPS.Utility.Export
{
    public class ColumnExport
    {
        public string Name { get; set; }

        public string Title { get; set; }

        public string Width { get; set; }

        /// <summary>The .NET type name of the cells ("System.DateTime", "System.Double", ...; empty: text).</summary>
        public string DataType { get; set; }

        public string Format { get; set; }

        public bool Hidden { get; set; }

        public int Position { get; set; }
    }
}
