// Stand-in for the application platform: one column (ASQL expression and alias) of a query; as help, a described column of a table.
using System;
using Valnonex.Services.Description.Contracts;

namespace Valnonex.Persistence.Contracts
{
    public class ColumnInfo
    {
        public ColumnInfo()
        {
        }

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

        // the column as the help describes it
        public Guid Id { get; set; }
        public string Key { get; set; }
        public string Title { get; set; }
        public ColumnType Type { get; set; }
        public string Documentation { get; set; }
        public bool Required { get; set; }
        public int? MaxLength { get; set; }
        /// <summary>The table whose resources hold the column's title (none: a schema attribute).</summary>
        public string Table { get; set; }
        /// <summary>The class of a schema attribute column.</summary>
        public Guid BelongsToSchemaObjectClass { get; set; }

        /// <summary>"Name AS Alias" (or the name).</summary>
        /// <summary>Columns with the same name and alias (and, described, key and id) are equal.</summary>
        public override bool Equals(object obj) => obj is ColumnInfo other && other.Name == Name && other.Alias == Alias && other.Key == Key && other.Id == Id;

        public override int GetHashCode() => (Name ?? string.Empty).GetHashCode() ^ (Alias ?? string.Empty).GetHashCode() ^ (Key ?? string.Empty).GetHashCode() ^ Id.GetHashCode();

        public override string ToString() => string.IsNullOrEmpty(Alias) ? Name : Name + " AS " + Alias;
    }
}
