/*
 * Maps a stored data query onto typed properties: its single PDRDataQueryClassBase row, the list
 * of its PDRDataQueryClassColumn rows and the stored translations of those columns. The column
 * fragments come from FragmentsOf, each bound to one non-deleted row.
 * LocalizationStringTranslations takes the IDs of those fragments and queries the
 * PDRDataQueryClassColumn-CI table directly through the SQL helper, so the translations come from
 * the database, not from rows loaded into the object, and they are fetched again on every access.
 * Each fragment property reads or writes one column through the inherited Get and Set.
 */
using System;
using System.Linq;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Stored object of the data layer; its fragments are the rows of its classes.</summary>
    public class DataQueryRecord : PandoraRecord
    {
        /// <summary>
        /// Null when the record has no adapter. In that case Columns is an empty array and
        /// LocalizationStringTranslations is null.
        /// </summary>
        public DataQueryFragment DataQueryBase => Adapter?.GetFragment<DataQueryFragment>();
        /// <summary>The PDRDataQueryClassColumn fragments of the object.</summary>
        public DataQueryColumnFragment[] Columns => FragmentsOf<DataQueryColumnFragment>();
        /// <summary>The translations of the column titles (PDRDataQueryClassColumn-CI rows: Owner = the column's ID, LCID, Title); null when there is no such table.</summary>
        public System.Data.DataTable LocalizationStringTranslations =>
            Adapter == null || !Stubs.Data.SqlDb.TableExists("PDRDataQueryClassColumn-CI") ? null
            : Stubs.Data.SqlDb.Query("SELECT * FROM [PDRDataQueryClassColumn-CI] WHERE Owner IN (@owners)",
                new System.Collections.Generic.Dictionary<string, object> { ["@owners"] = Columns.Select(c => c.Id).ToList() });
    }

    /// <summary>Row of class PDRDataQueryClassBase.</summary>
    public class DataQueryFragment : PandoraFragment
    {
        public DataQueryFragment() : base("PDRDataQueryClassBase")
        {
        }

        public string Name
        {
            get => Get<string>("Name");
            set => Set("Name", value);
        }

        public string SchemaClassName
        {
            get => Get<string>("SchemaClassName");
            set => Set("SchemaClassName", value);
        }

        public bool IsDefault
        {
            get => Get<bool>("IsDefault");
            set => Set("IsDefault", value);
        }

        public Guid Tag
        {
            get => Get<Guid>("Tag");
            set => Set("Tag", value);
        }

        public bool AllowCache
        {
            get => Get<bool>("AllowCache");
            set => Set("AllowCache", value);
        }

        public int CacheInterval
        {
            get => Get<int>("CacheInterval");
            set => Set("CacheInterval", value);
        }

        public bool CultureSensitive
        {
            get => Get<bool>("CultureSensitive");
            set => Set("CultureSensitive", value);
        }

        public string ImplementationType
        {
            get => Get<string>("ImplementationType");
            set => Set("ImplementationType", value);
        }

        public Guid Operation
        {
            get => Get<Guid>("Operation");
            set => Set("Operation", value);
        }

        public string PrimaryFilter
        {
            get => Get<string>("PrimaryFilter");
            set => Set("PrimaryFilter", value);
        }

        public int Priority
        {
            get => Get<int>("Priority");
            set => Set("Priority", value);
        }

        public string SqlQuery
        {
            get => Get<string>("SqlQuery");
            set => Set("SqlQuery", value);
        }

        public string SubCollection
        {
            get => Get<string>("SubCollection");
            set => Set("SubCollection", value);
        }
    }

    /// <summary>Row of class PDRDataQueryClassColumn.</summary>
    public class DataQueryColumnFragment : PandoraFragment
    {
        /// <summary>
        /// FragmentsOf creates one instance with this constructor only to learn the table name,
        /// then one more for each row it binds. The constructor must therefore stay public and
        /// parameterless to meet the new() constraint.
        /// </summary>
        public DataQueryColumnFragment() : base("PDRDataQueryClassColumn")
        {
        }

        public bool IsSystem
        {
            get => Get<bool>("IsSystem");
            set => Set("IsSystem", value);
        }

        public string Name
        {
            get => Get<string>("Name");
            set => Set("Name", value);
        }

        public string Expression
        {
            get => Get<string>("Expression");
            set => Set("Expression", value);
        }

        public string Title
        {
            get => Get<string>("Title");
            set => Set("Title", value);
        }

        public int TitleType
        {
            get => Get<int>("TitleType");
            set => Set("TitleType", value);
        }

        public int Position
        {
            get => Get<int>("Position");
            set => Set("Position", value);
        }

        /// <summary>
        /// This is a column of the row and is separate from the row state. FragmentsOf drops rows
        /// that were deleted from the table, but a row with IsDeleted set still yields a fragment
        /// in Columns.
        /// </summary>
        public bool IsDeleted
        {
            get => Get<bool>("IsDeleted");
            set => Set("IsDeleted", value);
        }

        public bool IsKeyword
        {
            get => Get<bool>("IsKeyword");
            set => Set("IsKeyword", value);
        }

        /// <summary>
        /// Stored as an int and cast both ways. A stored number that matches no enum member still
        /// casts without error. Where Get falls back to default, the value is whichever member
        /// stands for 0, if there is one.
        /// </summary>
        public Valnonex.Pandora.Contracts.DataQuery.DataQueryColumnDisplayType DisplayType
        {
            get => (Valnonex.Pandora.Contracts.DataQuery.DataQueryColumnDisplayType)Get<int>("DisplayType");
            set => Set("DisplayType", (int)value);
        }
    }
}
