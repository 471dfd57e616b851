// Stand-in for the application platform: the in-process SQLite database behind the data layer.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Stubs.Data
{
    /// <summary>
    /// One shared in-memory SQLite connection (a fresh database per <see cref="Open"/>), seeded from
    /// a SQL file. Every data-layer stand-in runs its SQL here.
    ///
    /// Seed conventions (tables of the platform schema, see Host/seed.sql "-- platform schema"):
    /// <list type="bullet">
    /// <item>SchemaObjectType(ID, Name, DisplayName, BaseClass): one row per object type; BaseClass is the ID of
    ///   the type's main class. Each type also has a table named after it holding one row per object
    ///   (ID = the object ID); Seed creates it empty when the seed does not.</item>
    /// <item>SchemaObjectClass(ID, Name, DisplayName, ClassType, DisplayExpression): one row per class; the class data
    ///   sits in a table named after the class with the columns [ID] (fragment ID), [Expression-ObjectID]
    ///   (the owning object) and one column per attribute.</item>
    /// <item>SchemaObjectTypeClass(TypeID, ClassID): the classes an object type is made of.</item>
    /// <item>SchemaObjectAttribute(ID, ClassID, Name, Type, TargetClassID, TargetColumn, RelationTable, RelationTargetColumn):
    ///   only needed for relation attributes that ASQL navigates (Attr.Column): a 1:n attribute holds the
    ///   target's [TargetColumn] (default ID); an n:m attribute is stored in RelationTable, whose column named
    ///   after the attribute holds this fragment's ID and whose RelationTargetColumn holds the target's ID.</item>
    /// <item>SchemaMetaInfo(Target, Name, [Key], Value): meta information (Target 'Class' or 'Type', Name of the
    ///   class/type, Key such as DisplayExpression).</item>
    /// <item>For the modules' raw SQL, the Host seed adds SchemaObjectAttribute.BelongsToSchemaObjectClass / ValueType
    ///   (generated from ClassID / Type), the views BasicSchemaObjectType / BasicSchemaObjectClass and [Schema-MetaInfo].</item>
    /// </list>
    /// GUID columns are declared UNIQUEIDENTIFIER (read back as System.Guid; compared without case), bit
    /// columns BIT, dates DATETIME, integers INT. SQL Server forms that SQLite lacks are rewritten minimally
    /// (<see cref="Rewrite"/>, ISNULL( becomes IFNULL(); sysobjects / sys.objects is a view of the tables and views); OBJECT_ID, GETDATE, GETUTCDATE, NEWID, LEN, DATEDIFF, DATEADD, DATEPART, CONVERT and CURRENTUSERID are functions.
    /// </summary>
    public static class SqlDb
    {
        private static readonly object Gate = new object();
        private static SqliteConnection _connection;
        private static SqliteTransaction _transaction;
        private static int _version;

        /// <summary>Incremented whenever the database is recreated or its tables are created, altered or dropped (caches compare it).</summary>
        public static int Version => _version;

        public static object SyncRoot => Gate;

        /// <summary>Opens a fresh, empty database.</summary>
        public static void Open()
        {
            lock (Gate)
            {
                SqlFunctions.RegisterAll();
                _transaction = null;
                _connection?.Dispose();
                _connection = new SqliteConnection("Data Source=:memory:;Version=3;BinaryGUID=False;DateTimeFormat=ISO8601");
                _connection.Open();
                // SQL Server's catalogue as far as the modules ask it: tables and views of this database (an object's id is
                // its name, owner 1 = dbo), and as temporary views (kept out of the schema's tables) the tables' columns (type,
                // its length or precision and scale, computed, nullable), the column types in use and the owners (main = dbo)
                using (var cmd = _connection.CreateCommand())
                {
                    cmd.CommandText = "CREATE VIEW sysobjects AS SELECT name, name AS id, name AS object_id, CASE type WHEN 'table' THEN 'U' WHEN 'view' THEN 'V' ELSE type END AS type, CASE type WHEN 'table' THEN 'U' WHEN 'view' THEN 'V' ELSE type END AS xtype, 1 AS uid FROM sqlite_master WHERE type IN ('table', 'view');"
                        + "CREATE TEMP VIEW syscolumns AS SELECT m.name AS id, c.name, c.cid + 1 AS colid, upper(trim(substr(c.type, 1, instr(c.type || '(', '(') - 1))) AS xtype, upper(trim(substr(c.type, 1, instr(c.type || '(', '(') - 1))) AS xusertype,"
                        + " CAST(substr(c.type, instr(c.type, '(') + 1) AS INT) * (instr(c.type, '(') > 0 AND instr(c.type, ',') = 0) AS length,"
                        + " CAST(substr(c.type, instr(c.type, ',') + 1) AS INT) * (instr(c.type, ',') > 0) AS scale, CAST(substr(c.type, instr(c.type, '(') + 1) AS INT) * (instr(c.type, ',') > 0) AS prec,"
                        + " c.hidden IN (2, 3) AS iscomputed, 1 - c.\"notnull\" AS isnullable FROM main.sqlite_master m JOIN pragma_table_xinfo(m.name) c WHERE m.type = 'table';"
                        + "CREATE TEMP VIEW systypes AS SELECT DISTINCT xtype, xusertype, lower(xtype) AS name FROM syscolumns;"
                        + "CREATE TEMP VIEW sysusers AS SELECT seq + 1 AS uid, CASE name WHEN 'main' THEN 'dbo' ELSE name END AS name FROM pragma_database_list";
                    cmd.ExecuteNonQuery();
                }
                _version++;
            }
        }

        /// <summary>Opens a fresh database and runs the seed file (no path: the empty database).</summary>
        public static void Seed(string seedSqlPath)
        {
            Open();
            if (!string.IsNullOrEmpty(seedSqlPath))
            {
                if (!File.Exists(seedSqlPath))
                    throw new FileNotFoundException("Seed SQL file not found", seedSqlPath);
                RunScript(File.ReadAllText(seedSqlPath));
            }
            CreateMissingTypeTables();
        }

        /// <summary>
        /// Runs a script of several statements (the seed): GUID columns get NOCASE collation; a statement
        /// that names the table of a type listed in SchemaObjectType before it exists creates it first.
        /// </summary>
        public static void RunScript(string sql)
        {
            sql = Regex.Replace(sql, @"\bUNIQUEIDENTIFIER\b(?!\s+COLLATE)", "UNIQUEIDENTIFIER COLLATE NOCASE", RegexOptions.IgnoreCase);
            lock (Gate)
            {
                foreach (string statement in SplitStatements(sql))
                {
                    for (int attempt = 0; ; attempt++)
                    {
                        try
                        {
                            using (var cmd = Connection.CreateCommand())
                            {
                                cmd.CommandText = statement;
                                cmd.Transaction = _transaction;
                                cmd.ExecuteNonQuery();
                            }
                            break;
                        }
                        catch (SqliteException e) when (attempt < 5 && TryCreateTypeTable(e.Message))
                        {
                        }
                    }
                }
                _version++;
            }
        }

        private static bool TryCreateTypeTable(string error)
        {
            var m = Regex.Match(error ?? "", @"no such table: (?:main\.)?(\S+)");
            if (!m.Success || !TableExists("SchemaObjectType")) return false;
            string name = m.Groups[1].Value.Trim('[', ']', '"');
            if (Convert.ToInt64(Scalar("SELECT COUNT(*) FROM SchemaObjectType WHERE Name = @n", new Dictionary<string, object> { { "@n", name } })) == 0) return false;
            using (var cmd = Connection.CreateCommand())
            {
                cmd.CommandText = "CREATE TABLE [" + name.Replace("]", "]]") + "] (ID UNIQUEIDENTIFIER COLLATE NOCASE PRIMARY KEY)";
                cmd.Transaction = _transaction;
                cmd.ExecuteNonQuery();
            }
            _version++;
            return true;
        }

        /// <summary>Splits a script at the semicolons outside strings, comments and BEGIN..END blocks.</summary>
        private static IEnumerable<string> SplitStatements(string sql)
        {
            var sb = new StringBuilder();
            int depth = 0;
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (c == '\'' || c == '"' || c == '[')
                {
                    char close = c == '[' ? ']' : c;
                    int j = sql.IndexOf(close, i + 1);
                    if (j < 0) j = sql.Length - 1;
                    sb.Append(sql, i, j - i + 1);
                    i = j;
                    continue;
                }
                if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                {
                    int j = sql.IndexOf('\n', i);
                    i = j < 0 ? sql.Length : j;
                    sb.Append('\n');
                    continue;
                }
                if (char.IsLetter(c) && (i == 0 || !char.IsLetterOrDigit(sql[i - 1]) && sql[i - 1] != '_'))
                {
                    int j = i;
                    while (j < sql.Length && (char.IsLetterOrDigit(sql[j]) || sql[j] == '_')) j++;
                    string word = sql.Substring(i, j - i);
                    if (word.Equals("BEGIN", StringComparison.OrdinalIgnoreCase) && Regex.IsMatch(sb.ToString(), @"\bTRIGGER\b", RegexOptions.IgnoreCase)) depth++;
                    else if (word.Equals("END", StringComparison.OrdinalIgnoreCase) && depth > 0) depth--;
                    sb.Append(word);
                    i = j - 1;
                    continue;
                }
                if (c == ';' && depth == 0)
                {
                    if (sb.ToString().Trim().Length > 0) yield return sb.ToString();
                    sb.Clear();
                    continue;
                }
                sb.Append(c);
            }
            if (sb.ToString().Trim().Length > 0) yield return sb.ToString();
        }

        private static void CreateMissingTypeTables()
        {
            if (!TableExists("SchemaObjectType")) return;
            foreach (DataRow row in Query("SELECT Name FROM SchemaObjectType", null).Rows)
            {
                string name = row[0] as string;
                if (!string.IsNullOrEmpty(name) && !TableExists(name))
                    RunScript("CREATE TABLE [" + name.Replace("]", "]]") + "] (ID UNIQUEIDENTIFIER PRIMARY KEY)");
            }
        }

        public static SqliteConnection Connection
        {
            get
            {
                if (_connection == null) Open();
                return _connection;
            }
        }

        public static bool TableExists(string name)
        {
            return Convert.ToInt64(Scalar("SELECT COUNT(*) FROM sqlite_master WHERE type IN ('table','view') AND name = @n COLLATE NOCASE",
                new Dictionary<string, object> { { "@n", name } })) > 0;
        }

        private static readonly Dictionary<string, HashSet<string>> ColumnCache = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
        private static int _columnCacheVersion = -1;

        /// <summary>The column names of a table or view (empty when it does not exist).</summary>
        public static HashSet<string> Columns(string table)
        {
            lock (Gate)
            {
                if (_columnCacheVersion != _version) { ColumnCache.Clear(); _columnCacheVersion = _version; }
                if (ColumnCache.TryGetValue(table, out var cols)) return cols;
                cols = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                using (var cmd = Connection.CreateCommand())
                {
                    cmd.CommandText = "PRAGMA table_info([" + table.Replace("]", "]]") + "])";
                    cmd.Transaction = _transaction;
                    using (var reader = cmd.ExecuteReader())
                        while (reader.Read()) cols.Add(reader.GetString(1));
                }
                ColumnCache[table] = cols;
                return cols;
            }
        }

        public static DataTable Query(string sql, IEnumerable<KeyValuePair<string, object>> parameters)
        {
            DataSet set = QuerySet(sql, parameters);
            if (set.Tables.Count == 0) return new DataTable("Table");
            DataTable table = set.Tables[0];
            set.Tables.Remove(table);
            return table;
        }

        /// <summary>Runs SQL that may hold several SELECTs; one table per result set.</summary>
        public static DataSet QuerySet(string sql, IEnumerable<KeyValuePair<string, object>> parameters)
        {
            lock (Gate)
            {
                var set = new DataSet();
                using (var cmd = Prepare(sql, parameters))
                using (var reader = cmd.ExecuteReader())
                {
                    do
                    {
                        if (reader.FieldCount == 0) continue;
                        DataTable table = ReadTable(reader);
                        table.TableName = set.Tables.Count == 0 ? "Table" : "Table" + set.Tables.Count;
                        set.Tables.Add(table);
                    } while (reader.NextResult());
                }
                return set;
            }
        }

        private static readonly Regex GuidText = new Regex(@"^[{(]?[0-9A-Fa-f]{8}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{12}[)}]?$");
        private static readonly Regex DateText = new Regex(@"^\d{4}-\d{2}-\d{2}([ T]\d{2}:\d{2}(:\d{2}(\.\d+)?)?)?$");

        /// <summary>
        /// Reads one result set. A column's type is its declared type, else the type of its values;
        /// integers come back as Int32 (as SQL Server's int) unless declared BIGINT or too large; text of
        /// an undeclared (expression) column that is all GUIDs or all ISO dates comes back as Guid / DateTime.
        /// </summary>
        private static DataTable ReadTable(IDataReader reader)
        {
            int n = reader.FieldCount;
            var rows = new List<object[]>();
            while (reader.Read())
            {
                var values = new object[n];
                for (int i = 0; i < n; i++)
                {
                    try { values[i] = reader.IsDBNull(i) ? DBNull.Value : reader.GetValue(i); }
                    catch (FormatException) { values[i] = ((SqliteDataReader)reader).GetString(i); }
                }
                rows.Add(values);
            }
            var table = new DataTable();
            for (int i = 0; i < n; i++)
            {
                string name = reader.GetName(i);
                string baseName = name;
                for (int k = 1; table.Columns.Contains(name); k++) name = baseName + k;
                Type type = null;
                bool mixed = false;
                foreach (var row in rows)
                {
                    if (row[i] is DBNull) continue;
                    Type t = row[i].GetType();
                    if (type == null) type = t; else if (type != t) mixed = true;
                }
                if (type == null) { try { type = reader.GetFieldType(i); } catch (Exception) { type = null; } }
                string declared = string.Empty;
                try { declared = reader.GetDataTypeName(i) ?? string.Empty; } catch (Exception) { }
                if (mixed) type = typeof(object);
                else if (type == typeof(string) && declared.Length == 0 && rows.Count > 0)
                {
                    // an expression over GUID or date columns comes back as text: give it the column's type again
                    Type parsed = rows.TrueForAll(r => r[i] is DBNull || GuidText.IsMatch((string)r[i])) ? typeof(Guid)
                        : rows.TrueForAll(r => r[i] is DBNull || DateText.IsMatch((string)r[i])) ? typeof(DateTime) : null;
                    if (parsed != null)
                    {
                        type = parsed;
                        foreach (var row in rows)
                            if (!(row[i] is DBNull)) row[i] = parsed == typeof(Guid) ? (object)Guid.Parse((string)row[i]) : DateTime.Parse((string)row[i], System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
                else if (type == typeof(long) && declared.IndexOf("BIGINT", StringComparison.OrdinalIgnoreCase) < 0
                         && rows.TrueForAll(r => r[i] is DBNull || ((long)r[i] >= int.MinValue && (long)r[i] <= int.MaxValue)))
                {
                    type = typeof(int);
                    foreach (var row in rows) if (!(row[i] is DBNull)) row[i] = (int)(long)row[i];
                }
                table.Columns.Add(name, type ?? typeof(object));
            }
            table.BeginLoadData();
            foreach (var row in rows) table.Rows.Add(row);
            table.EndLoadData();
            table.AcceptChanges();
            return table;
        }

        public static int Execute(string sql, IEnumerable<KeyValuePair<string, object>> parameters)
        {
            lock (Gate)
            {
                using (var cmd = Prepare(sql, parameters))
                {
                    int count = cmd.ExecuteNonQuery();
                    if (Regex.IsMatch(sql, @"\b(CREATE|ALTER|DROP)\b", RegexOptions.IgnoreCase)) _version++;
                    return count;
                }
            }
        }

        public static object Scalar(string sql, IEnumerable<KeyValuePair<string, object>> parameters)
        {
            lock (Gate)
            {
                using (var cmd = Prepare(sql, parameters))
                {
                    object value = cmd.ExecuteScalar();
                    return value ?? DBNull.Value;
                }
            }
        }

        /// <summary>Runs a command the caller fills in (text, parameters); the text is rewritten before it runs.</summary>
        public static T Run<T>(Action<System.Data.Common.DbCommand> configure, Func<SqliteCommand, T> run)
        {
            lock (Gate)
            {
                using (var cmd = Connection.CreateCommand())
                {
                    bool procedure = false;
                    try
                    {
                        configure?.Invoke(cmd);
                    }
                    catch (NotSupportedException) when (!string.IsNullOrEmpty(cmd.CommandText))
                    {
                        // SQLite commands refuse CommandType.StoredProcedure when it is set
                        procedure = true;
                    }
                    if (procedure || cmd.CommandType == CommandType.StoredProcedure)
                    {
                        // a stand-in procedure (Procedures) runs as its EXEC statement with the command's parameters; the others are refused
                        string name = cmd.CommandText.Replace("[", "").Replace("]", "").Trim();
                        if (!Procedures.ContainsKey(name.Substring(name.LastIndexOf('.') + 1)))
                            throw new NotSupportedException("Stored procedure " + cmd.CommandText + " is not part of the platform stand-in");
                        cmd.CommandText = "EXEC " + cmd.CommandText + " " + string.Join(", ", cmd.Parameters.Cast<SqliteParameter>().Select(p => "@" + p.ParameterName.TrimStart('@') + " = @" + p.ParameterName.TrimStart('@')));
                    }
                    cmd.CommandText = Rewrite(cmd.CommandText);
                    cmd.Transaction = _transaction;
                    foreach (SqliteParameter p in cmd.Parameters) p.Value = ToDb(p.Value is DBNull ? null : p.Value);
                    T result = run(cmd);
                    if (Regex.IsMatch(cmd.CommandText ?? "", @"\b(CREATE|ALTER|DROP)\b", RegexOptions.IgnoreCase)) _version++;
                    return result;
                }
            }
        }

        /// <summary>Reads all result sets of a command into the given DataSet (tables appended).</summary>
        public static void Fill(SqliteCommand cmd, DataSet target, int startRecord = 0, int maxRecords = 0)
        {
            using (var reader = cmd.ExecuteReader())
            {
                do
                {
                    if (reader.FieldCount == 0) continue;
                    DataTable table = ReadTable(reader);
                    if (startRecord > 0 || maxRecords > 0)
                        for (int i = table.Rows.Count - 1; i >= 0; i--)
                            if (i < startRecord || maxRecords > 0 && i >= startRecord + maxRecords) table.Rows.RemoveAt(i);
                    table.AcceptChanges();
                    table.TableName = target.Tables.Count == 0 ? "Table" : "Table" + target.Tables.Count;
                    target.Tables.Add(table);
                } while (reader.NextResult());
            }
        }

        private static SqliteCommand Prepare(string sql, IEnumerable<KeyValuePair<string, object>> parameters)
        {
            var cmd = Connection.CreateCommand();
            cmd.CommandText = Rewrite(sql);
            cmd.Transaction = _transaction;
            if (parameters != null)
                foreach (var p in parameters)
                {
                    string name = p.Key.StartsWith("@") || p.Key.StartsWith(":") || p.Key.StartsWith("$") ? p.Key : "@" + p.Key;
                    if (cmd.Parameters.Contains(name)) continue;
                    if (p.Value is System.Collections.IEnumerable list && !(p.Value is string) && !(p.Value is byte[]))
                    {
                        // a list value stands for one parameter per item: "IN (@ids)" becomes "IN (@ids_0, @ids_1, ...)"
                        var names = new List<string>();
                        foreach (object item in list)
                        {
                            string itemName = name + "_" + names.Count;
                            names.Add(itemName);
                            cmd.Parameters.Add(new SqliteParameter(itemName, ToDb(item)));
                        }
                        cmd.CommandText = Regex.Replace(cmd.CommandText, Regex.Escape(name) + @"\b", names.Count == 0 ? "NULL" : string.Join(", ", names));
                        continue;
                    }
                    cmd.Parameters.Add(new SqliteParameter(name, ToDb(p.Value)));
                }
            return cmd;
        }

        /// <summary>Values as SQLite stores them: GUIDs as text, enums as numbers.</summary>
        public static object ToDb(object value)
        {
            switch (value)
            {
                case null: return DBNull.Value;
                case Guid g: return g.ToString();
                case Enum e: return Convert.ToInt64(e);
                case bool b: return b ? 1 : 0;
                case DateTime d: return d.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF");
                default: return value;
            }
        }

        // ---- transactions: one SQLite transaction, nested scopes counted ----
        private static int _depth;
        private static bool _doomed;

        /// <summary>Begins (or joins) the transaction.</summary>
        public static void BeginTransaction()
        {
            lock (Gate)
            {
                if (_depth == 0)
                {
                    _transaction = Connection.BeginTransaction();
                    _doomed = false;
                }
                _depth++;
            }
        }

        /// <summary>Ends one scope: the outermost commits when no scope failed, else rolls back.</summary>
        public static void EndTransaction(bool completed)
        {
            lock (Gate)
            {
                if (_depth == 0) return;
                if (!completed) _doomed = true;
                _depth--;
                if (_depth > 0) return;
                var tx = _transaction;
                _transaction = null;
                if (_doomed) tx.Rollback(); else tx.Commit();
                tx.Dispose();
            }
        }

        public static bool InTransaction => _depth > 0;

        // ---- SQL Server forms ----
        private static readonly Regex TopRegex = new Regex(@"\bSELECT(\s+DISTINCT)?\s+TOP\s*\(?\s*(\d+|@\w+)\s*\)?(\s+PERCENT)?", RegexOptions.IgnoreCase);

        /// <summary>
        /// Minimal rewrite of SQL Server forms: dbo./[dbo]. prefixes, WITH (NOLOCK), N'..' literals,
        /// SELECT TOP n (moved to LIMIT n of the same SELECT), DELETE t WHERE / DELETE a FROM t AS a,
        /// UPDATE a SET .. FROM t a JOIN .. (SQLite's UPDATE t AS a SET .. FROM ..), #date# literals,
        /// ISNULL( (a keyword in SQLite) to IFNULL(, DATEDIFF/DATEADD/DATEPART(day, ..) to DATEDIFF('day', ..),
        /// CONVERT(nvarchar(10), ..) to CONVERT('nvarchar', '10', ..), CAST(x AS date) to DATE(x), '+' next to a string literal to '||'.
        /// </summary>
        public static string Rewrite(string sql)
        {
            if (string.IsNullOrEmpty(sql)) return sql;
            string s = RewriteOutputInto(RewriteIfTableExists(RewriteVariables(RewriteTryCatch(sql))));
            s = Regex.Replace(s, @"(\[[^\]]+\]|\w+)\.(\[dbo\]|dbo)\.", "", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"(?<![\w\]])(\[dbo\]|dbo)\.", "", RegexOptions.IgnoreCase);
            s = RewriteProcedures(s);
            s = Regex.Replace(s, @"\bWITH\s*\(\s*NOLOCK\s*\)", "", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\bsys\.(objects|tables)\b", "sysobjects", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"(?<![\w'])N'", "'");
            s = Regex.Replace(s, @"#(\d{4}-\d{2}-\d{2}[ T\d:.]*)#", "'$1'");
            s = Regex.Replace(s, @"\bDELETE\s+(?!FROM\b)(\[[^\]]+\]|[\w\-]+)\s+(WHERE\b|;|$)", "DELETE FROM $1 $2", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\bDELETE\s+(\w+)\s+FROM\s+(\[[^\]]+\]|[\w\-]+)\s+(AS\s+)?\1\b", "DELETE FROM $2 AS $1", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\bISNULL\s*\(", "IFNULL(", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\b(DATEDIFF|DATEADD|DATEPART)\s*\(\s*\[?(\w+)\]?\s*,", "$1('$2',", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\bCONVERT\s*\(\s*\[?(\w+)\]?(?:\s*\(\s*(\w+)\s*\))?\s*,", "CONVERT('$1', '$2',", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\bCAST\s*\(((?:[^()]|\([^()]*\))+?)\s+AS\s+DATE\s*\)", "DATE($1)", RegexOptions.IgnoreCase);
            s = RewriteUpdateFrom(s);
            s = RewriteTop(s);
            s = RewriteConcat(s);
            return s;
        }

        /// <summary>
        /// IF EXISTS (SELECT * FROM information_schema.tables WHERE TABLE_NAME = 'T') a [ELSE b]: SQLite has no IF,
        /// so the branch is chosen here (a when table T exists, else b or a statement without rows).
        /// </summary>
        private static string RewriteIfTableExists(string s)
        {
            var m = Regex.Match(s, @"^\s*IF\s+EXISTS\s*\(\s*SELECT\s+\*\s+FROM\s+information_schema\.tables\s+WHERE\s+TABLE_NAME\s*=\s*'([^']+)'\s*\)\s*(.*?)(?:\s+ELSE\s+(.*))?$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!m.Success) return s;
            return TableExists(m.Groups[1].Value) ? m.Groups[2].Value : m.Groups[3].Success ? m.Groups[3].Value : "SELECT NULL WHERE 0";
        }

        /// <summary>
        /// DECLARE @s NVARCHAR(MAX) = '..'; [BEGIN TRAN SAVE TRAN name] BEGIN TRY .. EXEC sp_ExecuteSQL @s .. END TRY BEGIN CATCH SELECT .. error_message() .. END CATCH
        /// [IF .. ROLLBACK TRAN ..]: SQLite has no TRY, so the statement in @s is compiled here (EXPLAIN, nothing runs): when it compiles the batch is that
        /// statement (nothing when the batch rolls its transaction back and the statement writes), else the CATCH select with the error functions
        /// replaced by the error's message (error_message()) and NULL.
        /// </summary>
        private static string RewriteTryCatch(string s)
        {
            var m = Regex.Match(s, @"^\s*DECLARE\s+(@\w+)\s+N?VARCHAR\s*\(\s*MAX\s*\)\s*=\s*N?'((?:[^']|'')*)'\s*;?\s*(?:BEGIN\s+TRAN\w*\s+SAVE\s+TRAN\w*\s+\w+\s+)?BEGIN\s+TRY\b(.*?)\bEND\s+TRY\s+BEGIN\s+CATCH\b(.*?)\bEND\s+CATCH\s*;?(\s*IF\b.*\bROLLBACK\s+TRAN\b.*?)?\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!m.Success || !Regex.IsMatch(m.Groups[3].Value, @"\bEXEC(UTE)?\s+sp_ExecuteSQL\s+" + m.Groups[1].Value + @"\b", RegexOptions.IgnoreCase)) return s;
            string statement = Rewrite(m.Groups[2].Value.Replace("''", "'"));
            try
            {
                using (var cmd = Connection.CreateCommand())
                {
                    cmd.CommandText = "EXPLAIN " + statement;
                    cmd.Transaction = _transaction;
                    bool writes = false;
                    using (var reader = cmd.ExecuteReader())
                        while (reader.Read()) writes |= reader.GetString(1) == "Transaction" && Convert.ToInt64(reader.GetValue(3)) != 0;
                    if (writes && m.Groups[5].Success) return "SELECT NULL WHERE 0";
                }
                return statement;
            }
            catch (SqliteException ex)
            {
                string handler = Regex.Replace(m.Groups[4].Value, @"\berror_message\s*\(\s*\)", "'" + ex.Message.Replace("'", "''") + "'", RegexOptions.IgnoreCase);
                return Regex.Replace(handler, @"\berror_(line|severity|number|state|procedure)\s*\(\s*\)", "NULL", RegexOptions.IgnoreCase);
            }
        }

        /// <summary>
        /// DECLARE @t TABLE (..); INSERT/UPDATE .. OUTPUT Inserted.[C] INTO @t ..; SELECT .. FROM @t: SQLite has no
        /// table variables, so the statement returns the column itself (.. RETURNING [C]).
        /// </summary>
        private static string RewriteOutputInto(string s)
        {
            var m = Regex.Match(s, @"^\s*DECLARE\s+(@\w+)\s+TABLE\s*\([^;]*\)\s*;\s*(.*?)\s+OUTPUT\s+Inserted\.(\[?\w+\]?)\s+INTO\s+\1\b(.*?)\s*;\s*SELECT\s+[^;]*?\s+FROM\s+\1\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            return m.Success ? m.Groups[2].Value + m.Groups[4].Value + " RETURNING " + m.Groups[3].Value : s;
        }

        /// <summary>
        /// A T-SQL variable set once ("DECLARE @v type; SELECT @v = expr FROM ...;"): the declaration and the
        /// assignment go, and each later use of @v becomes the sub-select "(SELECT expr FROM ...)".
        /// </summary>
        private static string RewriteVariables(string s)
        {
            // DECLARE @v [AS] type = (SELECT ..); : each later use of @v becomes that sub-select
            for (Match d; (d = Regex.Match(s, @"\bDECLARE\s+(@\w+)\s+(AS\s+)?\w+(\s*\([^)]*\))?\s*=\s*\(", RegexOptions.IgnoreCase)).Success;)
            {
                int close = ClosingParenthesis(s, d.Index + d.Length - 1);
                if (close < 0) break;
                string value = s.Substring(d.Index + d.Length - 1, close - (d.Index + d.Length - 1) + 1);
                int end = close + 1 < s.Length && s[close + 1] == ';' ? close + 2 : close + 1;
                s = s.Substring(0, d.Index) + Regex.Replace(s.Substring(end), Regex.Escape(d.Groups[1].Value) + @"\b", value.Replace("$", "$$"));
            }
            foreach (Match declaration in Regex.Matches(s, @"\bDECLARE\s+(@\w+)\s+\w+(\s*\([^)]*\))?\s*;?", RegexOptions.IgnoreCase).Cast<Match>().Reverse())
            {
                string name = declaration.Groups[1].Value;
                Match set = Regex.Match(s, @"\bSELECT\s+" + name + @"\s*=\s*(.+?)\s+(FROM\b[^;]*);?", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                if (!set.Success || set.Index < declaration.Index) continue;
                string value = "(SELECT " + set.Groups[1].Value + " " + set.Groups[2].Value.Trim() + ")";
                s = s.Remove(set.Index, set.Length).Remove(declaration.Index, declaration.Length);
                s = Regex.Replace(s, Regex.Escape(name) + @"\b", value);
            }
            return s;
        }

        /// <summary>The platform's security procedures as plain stand-ins: each call stores its arguments as one row of a table named after the procedure.</summary>
        private static readonly Dictionary<string, string[]> Procedures = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            ["usp_AddAudiencePermissions"] = new[] { "id UNIQUEIDENTIFIER COLLATE NOCASE", "audienceId UNIQUEIDENTIFIER COLLATE NOCASE", "roleId UNIQUEIDENTIFIER COLLATE NOCASE" },
            ["usp_PLSC_UpdatePermissions"] = new[] { "Scope NVARCHAR(10)", "RoleObjectId UNIQUEIDENTIFIER COLLATE NOCASE", "EntityId UNIQUEIDENTIFIER COLLATE NOCASE",
                "Read INT", "Write INT", "Insert INT", "Delete INT" },
            // no parameters: each call is a row numbered by its column
            ["usp_MaintainRoleMembership"] = new[] { "Call INTEGER PRIMARY KEY" },
        };

        /// <summary>
        /// EXEC[UTE] proc arg, .., @name = value, .. (to a ';' or the end of the line) of a stand-in procedure (<see cref="Procedures"/>): an INSERT of the arguments
        /// (positional ones in the order of the procedure's parameters) into the procedure's table, made first when missing.
        /// </summary>
        private static string RewriteProcedures(string s)
        {
            var calls = Regex.Matches(s, @"\bEXEC(?:UTE)?\s+\[?(\w+)\]?(?=\s|;|$)", RegexOptions.IgnoreCase).Cast<Match>().Where(c => Procedures.ContainsKey(c.Groups[1].Value)).ToList();
            var made = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var prefix = new StringBuilder();
            for (int k = calls.Count - 1; k >= 0; k--)
            {
                Match call = calls[k];
                string name = call.Groups[1].Value;
                string[] parameters = Procedures[name].Select(p => p.Split(' ')[0]).ToArray();
                var columns = new List<string>();
                var values = new List<string>();
                int i = call.Index + call.Length, depth = 0, start = i;
                for (; ; i++)
                {
                    char c = i < s.Length ? s[i] : ';';
                    if (c == '\'') { i = s.IndexOf('\'', i + 1); if (i < 0) i = s.Length - 1; continue; }
                    if (c == '(') depth++;
                    else if (c == ')') depth--;
                    if (depth > 0 || c != ',' && c != ';' && c != '\n') continue;
                    string arg = s.Substring(start, i - start).Trim();
                    if (arg.Length > 0)
                    {
                        var named = Regex.Match(arg, @"^@(\w+)\s*=\s*(.+)$", RegexOptions.Singleline);
                        string column = named.Success ? parameters.FirstOrDefault(p => p.Equals(named.Groups[1].Value, StringComparison.OrdinalIgnoreCase))
                            : columns.Count < parameters.Length ? parameters[columns.Count] : null;
                        if (column == null) throw new ArgumentException("Procedure " + name + " of the platform stand-in has no parameter for " + arg);
                        columns.Add("[" + column + "]");
                        values.Add(named.Success ? named.Groups[2].Value : arg);
                    }
                    start = i + 1;
                    if (c != ',') break;
                }
                s = s.Substring(0, call.Index) + "INSERT INTO [" + name + "]" + (columns.Count == 0 ? " DEFAULT VALUES" : " (" + string.Join(", ", columns) + ") VALUES (" + string.Join(", ", values) + ")")
                    + (i < s.Length && s[i] == '\n' ? ";" : "") + s.Substring(Math.Min(i, s.Length));
                if (made.Add(name))
                    prefix.Append("CREATE TABLE IF NOT EXISTS [" + name + "] (" + string.Join(", ", Procedures[name].Select(p => Regex.Replace(p, @"^\w+", "[$0]"))) + ");\n");
            }
            return prefix.ToString() + s;
        }

        private static int ClosingParenthesis(string s, int open)
        {
            for (int i = open, depth = 0; i < s.Length; i++)
            {
                if (s[i] == '\'') { i = s.IndexOf('\'', i + 1); if (i < 0) return -1; }
                else if (s[i] == '(') depth++;
                else if (s[i] == ')' && --depth == 0) return i;
            }
            return -1;
        }

        private static string RewriteUpdateFrom(string s)
        {
            // UPDATE a SET ... FROM T a INNER JOIN ...  ->  UPDATE T AS a SET ... FROM (rest without "T a")
            var m = Regex.Match(s, @"\bUPDATE\s+(\w+)\s+SET\b(.*?)\bFROM\s+(\[[^\]]+\]|[\w\-]+)\s+(AS\s+)?(\w+)\s+(INNER\s+JOIN|LEFT\s+(OUTER\s+)?JOIN|JOIN)\s+(\[[^\]]+\]|[\w\-]+)\s+(AS\s+)?(\w+)\s+ON\s+", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!m.Success || !string.Equals(m.Groups[1].Value, m.Groups[5].Value, StringComparison.OrdinalIgnoreCase)) return s;
            // the first join's ON condition moves into the WHERE clause
            int onEnd = m.Index + m.Length;
            var rest = s.Substring(onEnd);
            var nextClause = Regex.Match(rest, @"\b(INNER\s+JOIN|LEFT\s+(OUTER\s+)?JOIN|JOIN|WHERE)\b", RegexOptions.IgnoreCase);
            string onCond = nextClause.Success ? rest.Substring(0, nextClause.Index) : rest;
            string after = nextClause.Success ? rest.Substring(nextClause.Index) : "";
            // SQLite takes plain column names as SET targets: "a.C = .." becomes "C = .."
            string set = Regex.Replace(m.Groups[2].Value, @"(^|,)(\s*)" + m.Groups[1].Value + @"\.(?=(\[[^\]]+\]|\w+)\s*=)", "$1$2", RegexOptions.IgnoreCase);
            string head = "UPDATE " + m.Groups[3].Value + " AS " + m.Groups[1].Value + " SET" + set
                + "FROM " + m.Groups[8].Value + " AS " + m.Groups[10].Value + " ";
            if (Regex.IsMatch(after, @"^\s*WHERE\b", RegexOptions.IgnoreCase))
                after = Regex.Replace(after, @"^\s*WHERE\b", " WHERE (" + onCond.Trim() + ") AND ", RegexOptions.IgnoreCase);
            else
            {
                // joins follow: keep them, add the condition to the WHERE (or as a new WHERE)
                var where = Regex.Match(after, @"\bWHERE\b", RegexOptions.IgnoreCase);
                after = where.Success
                    ? after.Substring(0, where.Index) + " WHERE (" + onCond.Trim() + ") AND " + after.Substring(where.Index + 5)
                    : after + " WHERE " + onCond.Trim();
            }
            return s.Substring(0, m.Index) + head + after;
        }

        private static readonly HashSet<string> StringFunctions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "ISNULL", "IFNULL", "COALESCE", "CONVERT", "CAST", "LTRIM", "RTRIM", "TRIM", "UPPER", "LOWER", "SUBSTRING", "SUBSTR", "REPLACE", "LEFT", "RIGHT",
        };

        private static readonly HashSet<string> ChainBreaks = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            ",", "AND", "OR", "NOT", "WHEN", "THEN", "ELSE", "END", "CASE", "SELECT", "FROM", "WHERE", "AS", "=", "<", ">", "<=", ">=", "<>", "!=", "LIKE", "IN", "IS", "ON", "BY", "SET", ";",
        };

        /// <summary>
        /// String concatenation: a '+' whose operand is a string literal, a parenthesised part that
        /// concatenates strings, or a string function (ISNULL, COALESCE, ...) with a literal inside becomes
        /// '||', and so does every '+' of the same chain (operands joined by '+' only).
        /// </summary>
        private static string RewriteConcat(string s)
        {
            if (s.IndexOf('+') < 0 || s.IndexOf('\'') < 0) return s;
            var tokens = new List<string>();
            for (int i = 0; i < s.Length;)
            {
                char c = s[i];
                int j = i + 1;
                if (c == '\'')
                {
                    while (j < s.Length) { if (s[j] == '\'') { if (j + 1 < s.Length && s[j + 1] == '\'') j += 2; else { j++; break; } } else j++; }
                }
                else if (c == '[') { j = s.IndexOf(']', i); j = j < 0 ? s.Length : j + 1; }
                else if (char.IsWhiteSpace(c)) { while (j < s.Length && char.IsWhiteSpace(s[j])) j++; }
                else if (char.IsLetterOrDigit(c) || c == '_' || c == '@') { while (j < s.Length && (char.IsLetterOrDigit(s[j]) || s[j] == '_' || s[j] == '.')) j++; }
                else if ((c == '<' || c == '>' || c == '!') && j < s.Length && (s[j] == '=' || s[j] == '>')) j++;
                tokens.Add(s.Substring(i, j - i));
                i = j;
            }
            int n = tokens.Count;
            var match = new int[n];
            var stack = new Stack<int>();
            for (int i = 0; i < n; i++)
            {
                match[i] = -1;
                if (tokens[i] == "(") stack.Push(i);
                else if (tokens[i] == ")" && stack.Count > 0) { int o = stack.Pop(); match[o] = i; match[i] = o; }
            }
            var concat = new bool[n];
            Func<int, int> prev = k => { k--; while (k >= 0 && tokens[k].Trim().Length == 0) k--; return k; };
            Func<int, int> next = k => { k++; while (k < n && tokens[k].Trim().Length == 0) k++; return k; };
            Func<int, int, bool> groupConcat = null;
            groupConcat = (open, close) =>
            {
                for (int k = open + 1; k < close; k++)
                    if (tokens[k] == "+" && IsStringOperand(tokens, match, prev(k), next(k), groupConcat)) return true;
                return false;
            };
            for (int i = 0; i < n; i++)
                if (tokens[i] == "+" && IsStringOperand(tokens, match, prev(i), next(i), groupConcat)) concat[i] = true;
            // the whole chain of a concatenating '+'
            for (int i = 0; i < n; i++)
            {
                if (!concat[i]) continue;
                for (int dir = -1; dir <= 1; dir += 2)
                {
                    int k = i + dir;
                    while (k >= 0 && k < n)
                    {
                        string t = tokens[k].Trim();
                        if (t == ")" && dir < 0 && match[k] >= 0) { k = match[k] - 1; continue; }
                        if (t == "(" && dir > 0 && match[k] >= 0) { k = match[k] + 1; continue; }
                        if (t == "(" || t == ")" || ChainBreaks.Contains(t)) break;
                        if (t == "+") concat[k] = true;
                        k += dir;
                    }
                }
            }
            var sb = new StringBuilder(s.Length + 8);
            for (int i = 0; i < n; i++) sb.Append(concat[i] ? "||" : tokens[i]);
            return sb.ToString();
        }

        private static bool IsStringOperand(List<string> tokens, int[] match, int left, int right, Func<int, int, bool> groupConcat)
        {
            return IsStringSide(tokens, match, left, true, groupConcat) || IsStringSide(tokens, match, right, false, groupConcat);
        }

        private static bool IsStringSide(List<string> tokens, int[] match, int k, bool left, Func<int, int, bool> groupConcat)
        {
            if (k < 0 || k >= tokens.Count) return false;
            string t = tokens[k];
            if (t.StartsWith("'")) return true;
            int open, close;
            if (left && t == ")" && match[k] >= 0) { open = match[k]; close = k; }
            else if (!left && t == "(" && match[k] >= 0) { open = k; close = match[k]; }
            else if (!left && k + 1 < tokens.Count && tokens[k + 1] == "(" && match[k + 1] >= 0) { open = k + 1; close = match[k + 1]; }
            else return false;
            int f = open - 1;
            while (f >= 0 && tokens[f].Trim().Length == 0) f--;
            bool function = f >= 0 && (char.IsLetter(tokens[f][0]) || tokens[f][0] == '_');
            if (function && StringFunctions.Contains(tokens[f]))
            {
                for (int m = open + 1; m < close; m++) if (tokens[m].StartsWith("'")) return true;
                return groupConcat(open, close);
            }
            return !function && groupConcat(open, close);
        }

        private static string RewriteTop(string s)
        {
            for (int guard = 0; guard < 50; guard++)
            {
                var m = TopRegex.Match(s);
                if (!m.Success) return s;
                string count = m.Groups[2].Value;
                string replaced = "SELECT" + m.Groups[1].Value + " ";
                int start = m.Index + m.Length;
                // end of this SELECT: the closing parenthesis at depth 0, a ';' or the end
                int depth = 0, i = start;
                bool inString = false;
                for (; i < s.Length; i++)
                {
                    char c = s[i];
                    if (inString) { if (c == '\'') inString = false; continue; }
                    if (c == '\'') inString = true;
                    else if (c == '(') depth++;
                    else if (c == ')') { if (depth == 0) break; depth--; }
                    else if (c == ';' && depth == 0) break;
                }
                s = s.Substring(0, m.Index) + replaced + s.Substring(start, i - start) + " LIMIT " + count + " " + s.Substring(i);
            }
            return s;
        }
    }
}
