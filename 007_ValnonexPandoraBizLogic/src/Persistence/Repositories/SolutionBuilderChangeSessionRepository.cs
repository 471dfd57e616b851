/*
 * Keeps one change session per user as a serialized JSON document and builds SQL script text from
 * the current table data. Update replaces a session by deleting and then inserting, so these
 * methods keep at most one row per user. GetObjectsDisplayStrings runs one query per schema to map
 * object IDs to display strings. The two script generators emit UPDATE and DELETE statements, and
 * Literal writes values in as SQL literals.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Schema.Internal;
using Valnonex.Pandora.Persistence.Contracts.ChangeSession;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence
{
    /// <summary>
    /// Sessions stored as JSON in table PDRSolutionBuilderChangeSession (UserId, Data); scripts are
    /// SQL text built from the current rows.
    /// </summary>
    public class SolutionBuilderChangeSessionRepository : RepositoryBase, ISolutionBuilderChangeSessionRepository
    {
        public SolutionBuilderChangeSessionRepository(IDbProvider dbProvider) : base(dbProvider)
        {
        }

        /// <summary>
        /// COUNT always yields exactly one row, so Rows[0][0] is always present.
        /// </summary>
        public bool UserSessionExists(Guid userId) =>
            Convert.ToInt32(Sql("SELECT COUNT(1) FROM PDRSolutionBuilderChangeSession WHERE UserId = @user", ("@user", userId)).Rows[0][0]) > 0;

        /// <summary>
        /// Returns null when the user has no row.
        /// </summary>
        public SolutionBuilderChangeSession GetUserSession(Guid userId) =>
            Sql("SELECT Data FROM PDRSolutionBuilderChangeSession WHERE UserId = @user", ("@user", userId)).Rows.Cast<DataRow>()
                .Select(r => JsonConvert.DeserializeObject<SolutionBuilderChangeSession>((string)r["Data"])).FirstOrDefault();

        public SolutionBuilderChangeSession CreateUserSession(Guid userId)
        {
            // Objects starts as an empty array so the serialized session holds [] rather than
            // null. Any existing session of the user is replaced through Update.
            var session = new SolutionBuilderChangeSession { UserId = userId, CreatedDate = DateTime.UtcNow, Objects = new SolutionBuilderObjectChange[0] };
            Update(userId, session);
            return session;
        }

        public void Update(Guid userId, SolutionBuilderChangeSession session)
        {
            // There is no upsert: the old row is removed first, so the insert cannot add a second
            // row for the user, and the whole session is serialized again each time.
            Delete(userId);
            Sql("INSERT INTO PDRSolutionBuilderChangeSession (UserId, Data) VALUES (@user, @data)", ("@user", userId), ("@data", JsonConvert.SerializeObject(session)));
        }

        public void Delete(Guid userId) => Sql("DELETE FROM PDRSolutionBuilderChangeSession WHERE UserId = @user", ("@user", userId));

        public Dictionary<Guid, string> GetObjectsDisplayStrings(params SolutionBuilderObjectChange[] objects)
        {
            var result = new Dictionary<Guid, string>();
            // A null array counts as empty, objects without a SchemaName are skipped, and grouping
            // by schema means one query per schema.
            foreach (var group in (objects ?? new SolutionBuilderObjectChange[0]).Where(o => o.SchemaName != null).GroupBy(o => o.SchemaName))
            {
                // Schemas unknown to the schema reader, or without a base data definition, are
                // skipped, so their IDs are absent from the result.
                if (!SPSDataEngineSchemaReader.ObjectTypes.TryGetValue(group.Key, out ObjectType type) || type.BaseDataDefinition == null) continue;
                string mainClass = type.BaseDataDefinition.Name;
                string display = DbProvider.GetMetaInfo(mainClass, "DisplayExpression");
                // Falls back to the ID column when the class has no DisplayExpression metadata.
                if (string.IsNullOrWhiteSpace(display)) display = "ID";
                foreach (var row in DbProvider.GetUnsecureData(mainClass, $"[Expression-ObjectID] AS Id, {display} AS DisplayString",
                             Valnonex.Common.AsqlHelper.BuildInCondition("[Expression-ObjectID]", group.Select(o => o.Id))).Rows.Cast<DataRow>())
                {
                    // Assigning through the indexer means a repeated ID overwrites the earlier
                    // entry instead of throwing.
                    result[(Guid)row["Id"]] = row["DisplayString"]?.ToString();
                }
            }
            return result;
        }

        public string GenerateUpdateScriptForFragments(IEnumerable<SolutionBuilderFragmentChange> fragments)
        {
            var script = new StringBuilder();
            foreach (var fragment in fragments ?? Enumerable.Empty<SolutionBuilderFragmentChange>())
            {
                // Reads the whole current row, and a fragment whose row no longer exists produces
                // no statement.
                var row = Sql($"SELECT * FROM [{fragment.SchemaName}] WHERE ID = @id", ("@id", fragment.Id)).Rows.Cast<DataRow>().FirstOrDefault();
                if (row == null) continue;
                // Only attributes that are real columns of the row are kept, and a fragment left
                // with none is skipped. An example result is "UPDATE [T] SET [Name] = N'it''s',
                // [Flag] = 1 WHERE ID = '...';".
                var columns = (fragment.Attributes ?? new string[0]).Where(a => row.Table.Columns.Contains(a)).ToArray();
                if (columns.Length == 0) continue;
                script.AppendLine($"UPDATE [{fragment.SchemaName}] SET {string.Join(", ", columns.Select(c => $"[{c}] = {Literal(row[c])}"))} WHERE ID = '{fragment.Id:D}';");
            }
            return script.ToString();
        }

        /// <summary>
        /// Emits one DELETE per fragment without checking that the row exists, each statement
        /// followed by a newline.
        /// </summary>
        public string GenerateDeleteScriptForObjects(IEnumerable<SolutionBuilderFragmentChange> fragments) =>
            string.Concat((fragments ?? Enumerable.Empty<SolutionBuilderFragmentChange>())
                .Select(f => $"DELETE FROM [{f.SchemaName}] WHERE ID = '{f.Id:D}';{Environment.NewLine}"));

        /// <summary>
        /// Guid and DateTime both implement IFormattable, so their cases must come before the
        /// IFormattable case or they would lose their quotes. Numbers are written with the
        /// invariant culture, so 3.5 becomes "3.5". Other values become N-quoted strings with
        /// single quotes doubled.
        /// </summary>
        private static string Literal(object value)
        {
            switch (value)
            {
                case null:
                case DBNull _:
                    return "NULL";
                case bool b:
                    return b ? "1" : "0";
                case Guid g:
                    return $"'{g:D}'";
                case DateTime d:
                    return $"'{d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)}'";
                case IFormattable f when !(value is string):
                    return f.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return "N'" + value.ToString().Replace("'", "''") + "'";
            }
        }
    }
}
