// Stand-in for the application platform: one column (ASQL expression and alias) of a query.
namespace Valnonex.Persistence.Contracts
{
    public class ColumnInfo
    {
        public ColumnInfo(string name) : this(name, null)
        {
        }

        public ColumnInfo(string name, string alias)
        {
            Name = name;
            Alias = alias;
        }

        public string Name { get; set; }
        public string Alias { get; set; }

        /// <summary>"Name AS Alias" (or the name).</summary>
        public override string ToString() => string.IsNullOrEmpty(Alias) ? Name : Name + " AS " + Alias;
    }
}
