// Stand-in for the application platform: the in-process SQLite database behind the data layer.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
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
    /// </list>
    /// GUID columns are declared UNIQUEIDENTIFIER (read back as System.Guid; compared without case), bit
    /// columns BIT, dates DATETIME, integers INT. SQL Server forms that SQLite lacks are rewritten minimally
    /// (<see cref="Rewrite"/>); ISNULL, GETDATE, GETUTCDATE, NEWID, LEN, DATEDIFF and CURRENTUSERID are functions.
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

        /// <summary>Runs a script of several statements (the seed): GUID columns get NOCASE collation.</summary>
        public static void RunScript(string sql)
        {
            sql = Regex.Replace(sql, @"\bUNIQUEIDENTIFIER\b(?!\s+COLLATE)", "UNIQUEIDENTIFIER COLLATE NOCASE", RegexOptions.IgnoreCase);
            lock (Gate)
            {
                using (var cmd = Connection.CreateCommand())
                {
                    cmd.CommandText = sql;
                    cmd.Transaction = _transaction;
                    cmd.ExecuteNonQuery();
                }
                _version++;
            }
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
            return set.Tables.Count > 0 ? set.Tables[0] : new DataTable("Table");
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

        /// <summary>
        /// Reads one result set. A column's type is its declared type, else the type of its values;
        /// integers come back as Int32 (as SQL Server's int) unless declared BIGINT or too large.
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
                    configure?.Invoke(cmd);
                    if (cmd.CommandType == CommandType.StoredProcedure)
                        throw new NotSupportedException("Stored procedure " + cmd.CommandText + " is not part of the platform stand-in");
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
        /// UPDATE a SET .. FROM t a JOIN .. (SQLite's UPDATE t AS a SET .. FROM ..), #date# literals.
        /// </summary>
        public static string Rewrite(string sql)
        {
            if (string.IsNullOrEmpty(sql)) return sql;
            string s = Regex.Replace(sql, @"(\[[^\]]+\]|\w+)\.(\[dbo\]|dbo)\.", "", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"(?<![\w\]])(\[dbo\]|dbo)\.", "", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\bWITH\s*\(\s*NOLOCK\s*\)", "", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"(?<![\w'])N'", "'");
            s = Regex.Replace(s, @"#(\d{4}-\d{2}-\d{2}[ T\d:.]*)#", "'$1'");
            s = Regex.Replace(s, @"\bDELETE\s+(?!FROM\b)(\[[^\]]+\]|[\w\-]+)\s+(WHERE\b|;|$)", "DELETE FROM $1 $2", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\bDELETE\s+(\w+)\s+FROM\s+(\[[^\]]+\]|[\w\-]+)\s+(AS\s+)?\1\b", "DELETE FROM $2 AS $1", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\bDATEDIFF\s*\(\s*(\w+)\s*,", "DATEDIFF('$1',", RegexOptions.IgnoreCase);
            s = RewriteUpdateFrom(s);
            s = RewriteTop(s);
            s = RewriteConcat(s);
            return s;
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
            string head = "UPDATE " + m.Groups[3].Value + " AS " + m.Groups[1].Value + " SET" + m.Groups[2].Value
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

        /// <summary>String concatenation with '+' next to a string literal becomes '||'.</summary>
        private static string RewriteConcat(string s)
        {
            if (s.IndexOf('+') < 0) return s;
            var sb = new StringBuilder(s.Length);
            bool inString = false;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (inString)
                {
                    sb.Append(c);
                    if (c == '\'') { if (i + 1 < s.Length && s[i + 1] == '\'') { sb.Append('\''); i++; } else inString = false; }
                    continue;
                }
                if (c == '\'') { inString = true; sb.Append(c); continue; }
                if (c == '+')
                {
                    int p = sb.Length - 1;
                    while (p >= 0 && char.IsWhiteSpace(sb[p])) p--;
                    int n = i + 1;
                    while (n < s.Length && char.IsWhiteSpace(s[n])) n++;
                    if (p >= 0 && sb[p] == '\'' || n < s.Length && (s[n] == '\'' || s[n] == 'N' && n + 1 < s.Length && s[n + 1] == '\''))
                    {
                        sb.Append("||");
                        continue;
                    }
                }
                sb.Append(c);
            }
            return sb.ToString();
        }

        private static string RewriteTop(string s)
        {
            for (int guard = 0; guard < 50; guard++)
            {
                var m = TopRegex.Match(s);
                if (!m.Success) return s;
                string count = m.Groups[2].Value;
                string replaced = "SELECT" + m.Groups[1].Value;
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
