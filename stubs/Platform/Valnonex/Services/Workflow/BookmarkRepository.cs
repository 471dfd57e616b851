// Stand-in for the application platform: the workflow engine's bookmark store, a table of the in-process database.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Stubs.Data;
using Valnonex.Workflows.Contracts.Bookmark;

namespace Valnonex.Services.Workflow
{
    /// <summary>
    /// Bookmarks live in the table PLSLWorkflowBookmark (made on first use). A bookmark's process is
    /// a row of PLSLWorkflowProcessInstanceClassBase (ID, InstanceID, WorkflowName) when that table
    /// has it; its external object must be an object of SPSCommonClassBase when that table exists.
    /// </summary>
    public class BookmarkRepository : IBookmarkRepository
    {
        private const string Table = "PLSLWorkflowBookmark";

        private static void EnsureTable()
        {
            SqlDb.Execute("CREATE TABLE IF NOT EXISTS " + Table + " (ID UNIQUEIDENTIFIER COLLATE NOCASE PRIMARY KEY, ProcessId UNIQUEIDENTIFIER COLLATE NOCASE, InstanceId UNIQUEIDENTIFIER COLLATE NOCASE, " +
                "WorkflowName TEXT, [Key] TEXT, Summary TEXT, Description TEXT, SchemaType TEXT, ExternalObjectId UNIQUEIDENTIFIER COLLATE NOCASE, ExternalSystemUrl TEXT, State INTEGER, Created DATETIME)", null);
        }

        private static Dictionary<string, object> P(params object[] nameValues)
        {
            var p = new Dictionary<string, object>();
            for (int i = 0; i < nameValues.Length; i += 2) p[(string)nameValues[i]] = nameValues[i + 1];
            return p;
        }

        public Guid Create(CreateWorkflowBookmarkInfo info)
        {
            EnsureTable();
            if (info.ExternalObjectId != Guid.Empty && SqlDb.TableExists("SPSCommonClassBase")
                && Convert.ToInt64(SqlDb.Scalar("SELECT COUNT(*) FROM SPSCommonClassBase WHERE [Expression-ObjectID] = @o", P("@o", info.ExternalObjectId))) == 0)
                return Guid.Empty;
            Guid instanceId = Guid.Empty;
            string workflowName = null;
            if (SqlDb.TableExists("PLSLWorkflowProcessInstanceClassBase"))
            {
                DataTable process = SqlDb.Query("SELECT * FROM PLSLWorkflowProcessInstanceClassBase WHERE ID = @p", P("@p", info.WorkflowProcessInstanceId));
                if (process.Rows.Count > 0)
                {
                    if (process.Columns.Contains("InstanceID") && !(process.Rows[0]["InstanceID"] is DBNull)) instanceId = ValueConvert.To<Guid>(process.Rows[0]["InstanceID"]);
                    if (process.Columns.Contains("WorkflowName")) workflowName = process.Rows[0]["WorkflowName"] as string;
                }
            }
            Guid id = Guid.NewGuid();
            SqlDb.Execute("INSERT INTO " + Table + " (ID, ProcessId, InstanceId, WorkflowName, [Key], Summary, Description, SchemaType, ExternalObjectId, ExternalSystemUrl, State, Created) " +
                "VALUES (@id, @p, @i, @w, @k, @s, @d, @t, @o, @u, @st, @c)",
                P("@id", id, "@p", info.WorkflowProcessInstanceId, "@i", instanceId, "@w", workflowName, "@k", info.Key, "@s", info.Summary, "@d", info.Description,
                  "@t", info.SchemaType, "@o", info.ExternalObjectId == Guid.Empty ? (object)DBNull.Value : info.ExternalObjectId, "@u", info.ExternalSystemUrl,
                  "@st", (int)WorkflowBookmarkState.Open, "@c", DateTime.UtcNow));
            return id;
        }

        public BookmarkInfo GetBookmarkInfo(Guid bookmarkId)
        {
            EnsureTable();
            DataTable rows = SqlDb.Query("SELECT * FROM " + Table + " WHERE ID = @id", P("@id", bookmarkId));
            if (rows.Rows.Count == 0) throw new InvalidOperationException("Bookmark " + bookmarkId + " not found.");
            DataRow row = rows.Rows[0];
            return new BookmarkInfo
            {
                Id = bookmarkId,
                ProcessId = ValueConvert.To<Guid>(row["ProcessId"]),
                InstanceId = ValueConvert.To<Guid>(row["InstanceId"]),
                WorkflowName = row["WorkflowName"] as string,
                BookmarkState = (WorkflowBookmarkState)Convert.ToInt32(row["State"])
            };
        }

        public void UpdateState(Guid bookmarkId, WorkflowBookmarkState state)
        {
            EnsureTable();
            SqlDb.Execute("UPDATE " + Table + " SET State = @s WHERE ID = @id", P("@s", (int)state, "@id", bookmarkId));
        }

        public BookmarkGetInfo[] GetBookmarks(Guid instanceId)
        {
            EnsureTable();
            return SqlDb.Query("SELECT * FROM " + Table + " WHERE InstanceId = @i ORDER BY Created", P("@i", instanceId)).Rows.Cast<DataRow>()
                .Select(row => new BookmarkGetInfo
                {
                    Id = ValueConvert.To<Guid>(row["ID"]),
                    Key = row["Key"] as string,
                    Summary = row["Summary"] as string,
                    Description = row["Description"] as string,
                    State = (WorkflowBookmarkState)Convert.ToInt32(row["State"]),
                    ExternalObjectId = row["ExternalObjectId"] is DBNull ? Guid.Empty : ValueConvert.To<Guid>(row["ExternalObjectId"]),
                    Created = Convert.ToDateTime(row["Created"])
                }).ToArray();
        }

        public void FinalizeBookmarkResuming(Guid bookmarkId)
        {
            EnsureTable();
            SqlDb.Execute("UPDATE " + Table + " SET State = @s WHERE ID = @id AND State <> @open", P("@s", (int)WorkflowBookmarkState.Resumed, "@id", bookmarkId, "@open", (int)WorkflowBookmarkState.Open));
        }

        public void TerminateInstanceOpenBookmarks(Guid instanceId)
        {
            EnsureTable();
            SqlDb.Execute("UPDATE " + Table + " SET State = @s WHERE InstanceId = @i AND State = @open", P("@s", (int)WorkflowBookmarkState.Terminated, "@i", instanceId, "@open", (int)WorkflowBookmarkState.Open));
        }

        public Guid[] GetObjectsActiveBookmark(Guid[] objectIds)
        {
            EnsureTable();
            if (objectIds == null || objectIds.Length == 0) return new Guid[0];
            var p = new Dictionary<string, object> { { "@open", (int)WorkflowBookmarkState.Open } };
            for (int i = 0; i < objectIds.Length; i++) p["@o" + i] = objectIds[i];
            return SqlDb.Query("SELECT ID FROM " + Table + " WHERE State = @open AND ExternalObjectId IN (" + string.Join(", ", objectIds.Select((o, i) => "@o" + i)) + ")", p)
                .Rows.Cast<DataRow>().Select(row => ValueConvert.To<Guid>(row["ID"])).ToArray();
        }
    }
}
