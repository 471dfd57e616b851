// Stand-in for the application platform: one column (ASQL expression and alias) of a query.
namespace Valnonex.Persistence.Contracts
{
    public class ColumnInfo
    {
        /// <summary>A column aliased by its own name.</summary>
        public ColumnInfo(string name) : this(name, name)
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
        /// <summary>Columns with the same name and alias are equal.</summary>
        public override bool Equals(object obj) => obj is ColumnInfo other && other.Name == Name && other.Alias == Alias;

        public override int GetHashCode() => (Name ?? string.Empty).GetHashCode() ^ (Alias ?? string.Empty).GetHashCode();

        public override string ToString() => string.IsNullOrEmpty(Alias) ? Name : Name + " AS " + Alias;
    }
}
