/*
 * Reads and writes data query definitions. Whole records go through a generic record repository
 * resolved by the data query type name, while lookups by id, name, column or schema class run
 * parameterised SQL against the base and column class tables. The two public Create overloads and
 * Copy all go through the private Create. It sets the name and a fresh Tag, lets a callback fill
 * the base fragment, then appends one column fragment per input column before adding the record.
 * GetSqlQueryColumns reuses GetSqlQueryData to read only a result schema, and
 * LoadDataQuerySchemaLocalization relies on GetExpressionLocalizations to turn column expressions
 * into schema titles.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.DataQuery;
using Valnonex.Pandora.Contracts.Internationalization;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;
using Valnonex.Services.Description.Contracts;

namespace Valnonex.Pandora.Persistence
{
    /// <summary>
    /// Sql comes from RepositoryBase: it takes SQL text plus name/value tuples and returns a
    /// DataTable. Only the class-name constants below are interpolated into the text; every lookup
    /// value travels as a parameter.
    /// </summary>
    public class DataQueryRepository : RepositoryBase, IDataQueryRepository
    {
        /// <summary>
        /// The type name selects the record repository. The two class names are the tables the
        /// direct SQL reads, and DataQueryClass is also reported as the EntityClassName of copies.
        /// </summary>
        private const string DataQueryTypeName = "PDRDataQueryType";
        private const string DataQueryClass = "PDRDataQueryClassBase";
        private const string ColumnClass = "PDRDataQueryClassColumn";

        private readonly IGenericRecordRepositoryProvider _recordRepositoryProvider;
        private readonly ISchemaService _schemaService;

        public DataQueryRepository(IDbProvider dbProvider, IGenericRecordRepositoryProvider recordRepositoryProvider, ISchemaService schemaService) : base(dbProvider)
        {
            _recordRepositoryProvider = recordRepositoryProvider;
            _schemaService = schemaService;
        }

        /// <summary>
        /// Suffixes of per-column helper columns. The runtime repository's column selection keeps
        /// any column whose key starts with a requested column name plus '_', which includes keys
        /// built with these suffixes.
        /// </summary>
        public string OrderColumnSuffix => "_OrderBy";

        public string RelationColumnSuffix => "_RelationId";

        /// <summary>
        /// Resolved from the provider on each access, so the private Create reads it once into a
        /// local and uses that one reference for both GetNewRecord and Add.
        /// </summary>
        private IRecordRepository<DataQueryRecord> Records => _recordRepositoryProvider.GetRepository<DataQueryRecord>(DataQueryTypeName);

        public DataQueryRecord Get(Guid dataQueryId) => Records.Get(dataQueryId);

        /// <summary>
        /// Returns null when no base row has that ObjectID or when the column holds DBNull, since
        /// the as-cast turns DBNull into null.
        /// </summary>
        public string GetClassNameById(Guid dataQueryId) =>
            Sql($"SELECT SchemaClassName FROM {DataQueryClass} WHERE [Expression-ObjectID] = @id", ("@id", dataQueryId)).Rows.Cast<DataRow>()
                .Select(r => r[0] as string).FirstOrDefault();

        /// <summary>
        /// Maps a column row's ID to the ObjectID of the query that owns it; yields Guid.Empty when
        /// the column is unknown (see FirstId).
        /// </summary>
        public Guid GetDataQueryIdByColumnId(Guid columnId) =>
            FirstId($"SELECT [Expression-ObjectID] FROM {ColumnClass} WHERE ID = @id", ("@id", columnId));

        /// <summary>
        /// If several queries share a name, the first row the database returns wins; there is no
        /// ORDER BY to make that choice stable.
        /// </summary>
        public Guid GetDataQueryIdByName(string name) =>
            FirstId($"SELECT [Expression-ObjectID] FROM {DataQueryClass} WHERE Name = @name", ("@name", name));

        /// <summary>
        /// Returns an empty list when no query uses the class; each cell is converted with the same
        /// Guid helper FirstId uses.
        /// </summary>
        public List<Guid> GetDataQueryIdsForClass(string className) =>
            Sql($"SELECT [Expression-ObjectID] FROM {DataQueryClass} WHERE SchemaClassName = @class", ("@class", className)).Rows.Cast<DataRow>()
                .Select(r => Stubs.Data.ValueConvert.To<Guid>(r[0])).ToList();

        /// <summary>
        /// The definition name goes into SchemaClassName and ImplementationType becomes 'd', the
        /// value the service overload sets to 's' instead.
        /// </summary>
        public DataQueryRecord Create(string name, string dataDefinition, IEnumerable<DataQueryColumn> columns) =>
            Create(name, columns, q =>
            {
                q.SchemaClassName = dataDefinition;
                q.ImplementationType = "d";
            });

        /// <summary>
        /// Stores the service id in Operation and the sub-collection beside it; SchemaClassName
        /// stays unset.
        /// </summary>
        public DataQueryRecord Create(string name, Guid serviceId, string subCollection, IEnumerable<DataQueryColumn> columns) =>
            Create(name, columns, q =>
            {
                q.Operation = serviceId;
                q.SubCollection = subCollection;
                q.ImplementationType = "s";
            });

        /// <summary>Saves a new query with the source query's settings and columns under another name.</summary>
        public ObjectInfo Copy(Guid dataQueryId, string name)
        {
            // Throws instead of creating an empty query when the source id is unknown.
            DataQueryRecord source = Get(dataQueryId) ?? throw new ArgumentException($"Data query {dataQueryId} not found.", nameof(dataQueryId));
            DataQueryFragment from = source.DataQueryBase;
            // Only columns not marked deleted are carried over, and only their name, expression,
            // title, title type, system flag and position; column ids and value types are not part
            // of the copy.
            DataQueryRecord copy = Create(name, source.Columns.Where(c => !c.IsDeleted).Select(c => new DataQueryColumn
            {
                Name = c.Name, Expression = c.Expression, Title = c.Title, TitleType = c.TitleType, IsSystem = c.IsSystem, Position = c.Position
            }), q =>
            {
                // Name and Tag are set by Create before this callback runs, so the copy keeps the
                // new name and gets its own Tag while every other listed setting comes from the
                // source.
                q.SchemaClassName = from.SchemaClassName;
                q.Operation = from.Operation;
                q.SubCollection = from.SubCollection;
                q.SqlQuery = from.SqlQuery;
                q.PrimaryFilter = from.PrimaryFilter;
                q.ImplementationType = from.ImplementationType;
                q.AllowCache = from.AllowCache;
                q.CacheInterval = from.CacheInterval;
                q.CultureSensitive = from.CultureSensitive;
                q.Priority = from.Priority;
            });
            // Id is the new base fragment's id and ObjectId the new record's id, the two
            // identities a record carries.
            return new ObjectInfo { Id = copy.DataQueryBase.Id, ObjectId = copy.Id, EntityClassName = DataQueryClass, DisplayName = name };
        }

        /// <summary>The columns a SQL query returns (read from its result schema, no rows fetched).</summary>
        public IEnumerable<DataQueryColumn> GetSqlQueryColumns(string sqlQuery)
        {
            // Wraps the SQL as a subquery with LIMIT 0 so the reader returns column metadata and
            // no rows; 60 is the command timeout in seconds. Each DataColumn becomes a column with
            // a new Guid, its name as name, expression and title, its ordinal as position and a
            // type from ToColumnType.
            DataTable schema = GetSqlQueryData($"SELECT * FROM ({sqlQuery}) LIMIT 0", 60).Data;
            return schema.Columns.Cast<DataColumn>().Select(c => new DataQueryColumn
            {
                Id = Guid.NewGuid(),
                Name = c.ColumnName,
                Expression = c.ColumnName,
                Title = c.ColumnName,
                Position = c.Ordinal,
                ValueType = ToColumnType(c.DataType)
            }).ToList();
        }

        public DataQueryRequestResult GetSqlQueryData(string sqlQuery, int timeoutSeconds, Action<DbCommand> prepare = null)
        {
            // prepare runs after the text and timeout are set, so a caller can add parameters or
            // override either; the reader's full result is loaded into one DataTable named Table.
            DataTable table = Stubs.Data.SqlDb.Run(c =>
            {
                c.CommandText = sqlQuery;
                c.CommandTimeout = timeoutSeconds;
                prepare?.Invoke(c);
            }, c =>
            {
                var result = new DataTable("Table");
                using (var reader = c.ExecuteReader()) result.Load(reader);
                return result;
            });
            // TotalCount is only the number of rows loaded; no count query runs, so when the SQL
            // pages itself the total equals the page length.
            return new DataQueryRequestResult { Data = table, TotalCount = table.Rows.Count };
        }

        /// <summary>Adds the schema display names of the current culture as titles of the query's columns that have no title of their own.</summary>
        public void LoadDataQuerySchemaLocalization(DataQueryInfo dataQuery, Dictionary<Guid, LocalizationStringValue[]> titleLocalization)
        {
            // Nothing is done without columns, a target dictionary, or a schema class to look
            // attribute titles up in.
            if (dataQuery?.Columns == null || titleLocalization == null || string.IsNullOrEmpty(dataQuery.SchemaClassName)) return;

            // Only the entry for the current culture's LCID is replaced; values for other cultures
            // are kept.
            int lcid = CultureInfo.CurrentCulture.LCID;
            // Only columns with an empty title are looked up, keyed by column Id; ToDictionary
            // throws if two such columns share an Id.
            Dictionary<Guid, string> names = GetExpressionLocalizations(dataQuery.SchemaClassName,
                dataQuery.Columns.Where(c => string.IsNullOrEmpty(c.Title)).ToDictionary(c => c.Id, c => c.Expression));
            // Locking the dictionary makes each entry's read, filter and write one step against
            // other code that locks the same dictionary.
            lock (titleLocalization)
            {
                foreach (KeyValuePair<Guid, string> name in names)
                {
                    // Example: an entry holding values for LCIDs 1031 and 1033, updated under
                    // 1033, keeps the 1031 value and gets the schema title as its 1033 value. A
                    // missing entry starts empty and ends with the single new value.
                    var values = (titleLocalization.TryGetValue(name.Key, out LocalizationStringValue[] old) ? old : new LocalizationStringValue[0])
                        .Where(v => v.Lcid != lcid).ToList();
                    values.Add(new LocalizationStringValue { Lcid = lcid, Value = name.Value });
                    titleLocalization[name.Key] = values.ToArray();
                }
            }
        }

        /// <summary>The display names of the schema attributes the expressions name (plain attribute expressions only).</summary>
        public Dictionary<Guid, string> GetExpressionLocalizations(string className, Dictionary<Guid, string> expressions)
        {
            var result = new Dictionary<Guid, string>();
            // A null expression map yields an empty result.
            foreach (KeyValuePair<Guid, string> expression in expressions ?? new Dictionary<Guid, string>())
            {
                // Strips surrounding brackets and spaces, so '[Name]' and ' Name ' both look up
                // attribute Name. Compound text such as 'Len([Name])' is passed on unchanged and
                // only counts if the schema service returns a titled attribute for it.
                string attribute = (expression.Value ?? string.Empty).Trim('[', ']', ' ');
                ColumnInfo column = string.IsNullOrEmpty(attribute) ? null : _schemaService.GetEntityAttribute(className, attribute);
                // Expressions with no attribute found or an empty title are left out, so the
                // result can hold fewer keys than the input.
                if (!string.IsNullOrEmpty(column?.Title)) result[expression.Key] = column.Title;
            }

            return result;
        }

        /// <summary>
        /// Sets Name and a new random Tag first, and only then calls fill, which may set the
        /// remaining settings or overwrite these two. It appends column fragments in input order,
        /// with none for a null list. The record is persisted by Add before being returned.
        /// </summary>
        private DataQueryRecord Create(string name, IEnumerable<DataQueryColumn> columns, Action<DataQueryFragment> fill)
        {
            var repository = Records;
            DataQueryRecord record = repository.GetNewRecord();
            record.DataQueryBase.Name = name;
            record.DataQueryBase.Tag = Guid.NewGuid();
            fill(record.DataQueryBase);
            var fragments = record.Adapter.GetMultiFragment<DataQueryColumnFragment>();
            foreach (DataQueryColumn column in columns ?? Enumerable.Empty<DataQueryColumn>())
            {
                DataQueryColumnFragment fragment = fragments.Add();
                fragment.Name = column.Name;
                fragment.Expression = column.Expression;
                fragment.Title = column.Title;
                fragment.TitleType = column.TitleType;
                fragment.IsSystem = column.IsSystem;
                fragment.Position = column.Position;
            }

            repository.Add(record);
            return record;
        }

        /// <summary>
        /// Converts the first column of the first row to Guid, or returns Guid.Empty when the query
        /// returns no rows.
        /// </summary>
        private Guid FirstId(string sql, params (string Name, object Value)[] parameters)
        {
            DataTable table = Sql(sql, parameters);
            return table.Rows.Count == 0 ? Guid.Empty : Stubs.Data.ValueConvert.To<Guid>(table.Rows[0][0]);
        }

        /// <summary>
        /// Maps .NET types of a result schema to query column types. Any type not listed, such as
        /// byte, DateTimeOffset or byte[], falls back to String.
        /// </summary>
        private static ColumnType ToColumnType(Type type)
        {
            if (type == typeof(string)) return ColumnType.String;
            if (type == typeof(int) || type == typeof(long) || type == typeof(short)) return ColumnType.Int;
            if (type == typeof(decimal)) return ColumnType.Decimal;
            if (type == typeof(double) || type == typeof(float)) return ColumnType.Double;
            if (type == typeof(bool)) return ColumnType.Boolean;
            if (type == typeof(DateTime)) return ColumnType.Date;
            if (type == typeof(Guid)) return ColumnType.ObjectId;
            return ColumnType.String;
        }
    }
}
