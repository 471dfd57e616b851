// Stand-in for the application platform: the help description of an object type (its main class's columns and its class tables).
namespace Valnonex.Persistence.Contracts
{
    public class DataObjectInfo
    {
        public string Name { get; set; }

        public string Title { get; set; }

        public string Documentation { get; set; }

        public bool MultiCurrencies { get; set; }

        public ColumnInfo[] Columns { get; set; }

        public TableInfo[] Tables { get; set; }
    }
}
