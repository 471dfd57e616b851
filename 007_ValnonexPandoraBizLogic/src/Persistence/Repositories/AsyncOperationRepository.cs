/*
 * Stores background operations and their status so they can be listed and cleaned up. Start
 * inserts an operation owned either by one initiating user or by a set of allowed roles, and
 * Update records progress. ChangeStatus keeps one explicit status row per operation, and the
 * readers join that status in and map each row through ToProcess. Delete and CleanupProcesses
 * remove an operation together with its status row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valnonex.Contracts.Common;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence
{
    /// <summary>Operations in table AsyncOperation; their status (when changed) in AsyncOperationState (OperationID, Status, ChangedBy).</summary>
    public class AsyncOperationRepository : RepositoryBase, IAsyncOperationRepository
    {
        /// <summary>
        /// The LEFT JOIN keeps operations that have no status row; their Status is NULL, and
        /// ToProcess then derives the status from FinishTime.
        /// </summary>
        private const string Select = "SELECT o.*, s.Status FROM AsyncOperation o LEFT JOIN AsyncOperationState s ON s.OperationID = o.ID";

        public AsyncOperationRepository(IDbProvider dbProvider) : base(dbProvider)
        {
        }

        public Guid Start(string name, string statusDetails, string cancellationUrl, Guid initiatorUserId)
        {
            var id = Guid.NewGuid();
            // Progress starts at 0 and FinishTime stays NULL, which ToProcess reads as Running.
            Sql("INSERT INTO AsyncOperation (ID, Name, StatusDetails, CancellationUrl, InitiatedBy, Progress, StartTime) VALUES (@id, @name, @status, @url, @user, 0, @start)",
                ("@id", id), ("@name", name), ("@status", statusDetails), ("@url", cancellationUrl), ("@user", initiatorUserId), ("@start", DateTime.UtcNow));
            return id;
        }

        public Guid Start(string name, string statusDetails, string cancellationUrl, List<Guid> allowedRoles)
        {
            var id = Guid.NewGuid();
            // Role-scoped operations leave InitiatedBy NULL, so GetOperations never returns them
            // for any user. The roles are stored as one joined ID list.
            Sql("INSERT INTO AsyncOperation (ID, Name, StatusDetails, CancellationUrl, AllowedRoles, Progress, StartTime) VALUES (@id, @name, @status, @url, @roles, 0, @start)",
                ("@id", id), ("@name", name), ("@status", statusDetails), ("@url", cancellationUrl), ("@roles", JoinIds(allowedRoles)), ("@start", DateTime.UtcNow));
            return id;
        }

        public void Update(Guid id, string statusDetails, int percentage)
        {
            // Reaching 100 stamps FinishTime, and any lower value writes NULL. Reporting 40 after
            // 100 therefore makes the operation unfinished again.
            Sql("UPDATE AsyncOperation SET StatusDetails = @status, Progress = @progress, FinishTime = @finish WHERE ID = @id",
                ("@id", id), ("@status", statusDetails), ("@progress", percentage), ("@finish", percentage >= 100 ? (object)DateTime.UtcNow : DBNull.Value));
        }

        public void Delete(Guid id)
        {
            // The status row is removed first so that no status is left behind for an operation
            // that no longer exists.
            Sql("DELETE FROM AsyncOperationState WHERE OperationID = @id", ("@id", id));
            Sql("DELETE FROM AsyncOperation WHERE ID = @id", ("@id", id));
        }

        public void ChangeStatus(Guid id, Guid userId, AsyncOperationStatus status)
        {
            // Deleting before inserting replaces any earlier status, so this method never leaves
            // more than one status row per operation.
            Sql("DELETE FROM AsyncOperationState WHERE OperationID = @id", ("@id", id));
            Sql("INSERT INTO AsyncOperationState (OperationID, Status, ChangedBy) VALUES (@id, @status, @user)", ("@id", id), ("@status", (int)status), ("@user", userId));
        }

        public IEnumerable<BackgroundProcess> GetOperations(Guid userId) =>
            Sql(Select + " WHERE o.InitiatedBy = @user", ("@user", userId)).Rows.Cast<DataRow>().Select(ToProcess).ToList();

        public IEnumerable<BackgroundProcess> GetOperationsByRoles(List<Guid> roleIds)
        {
            var roles = new HashSet<Guid>(roleIds ?? new List<Guid>());
            // The role match runs in memory: every operation with a role list is loaded, and one
            // is kept when any of its stored IDs is in roles. A null roleIds gives an empty set,
            // so nothing matches.
            return Sql(Select + " WHERE o.AllowedRoles IS NOT NULL").Rows.Cast<DataRow>()
                .Where(r => ParseIds(r["AllowedRoles"]).Any(roles.Contains))
                .Select(ToProcess).ToList();
        }

        public void CleanupProcesses()
        {
            // Only finished operations whose FinishTime is more than one day old qualify;
            // unfinished ones stay regardless of age. Each is removed through Delete so its status
            // row goes too.
            var old = Sql("SELECT ID FROM AsyncOperation WHERE FinishTime IS NOT NULL AND FinishTime < @limit", ("@limit", DateTime.UtcNow.AddDays(-1)));
            foreach (DataRow row in old.Rows) Delete((Guid)row["ID"]);
        }

        /// <summary>
        /// An explicit status wins. Without one, a NULL FinishTime means Running and a set
        /// FinishTime means Completed; for example, progress 100 with no status row shows
        /// Completed. Cancelable depends only on a CancellationUrl being present, and a NULL
        /// InitiatedBy maps to Guid.Empty.
        /// </summary>
        private static BackgroundProcess ToProcess(DataRow row) => new BackgroundProcess
        {
            Id = (Guid)row["ID"],
            OperationName = row["Name"] as string,
            StatusDetails = row["StatusDetails"] as string,
            CancellationUrl = row["CancellationUrl"] as string,
            Cancelable = !row.IsNull("CancellationUrl"),
            InitiatedBy = row.IsNull("InitiatedBy") ? Guid.Empty : (Guid)row["InitiatedBy"],
            Progress = row.IsNull("Progress") ? (int?)null : Convert.ToInt32(row["Progress"]),
            StartTime = row.IsNull("StartTime") ? DateTime.MinValue : Convert.ToDateTime(row["StartTime"]),
            FinishTime = row.IsNull("FinishTime") ? (DateTime?)null : Convert.ToDateTime(row["FinishTime"]),
            OperationStatus = row.IsNull("Status") ? (row.IsNull("FinishTime") ? AsyncOperationStatus.Running : AsyncOperationStatus.Completed) : (AsyncOperationStatus)Convert.ToInt32(row["Status"]),
            Type = BackgroundProcessType.Normal,
            IsExternal = true,
            // stored texts may be serialized resource keys (see the manager's StartOperation)
            IsLocalizable = true,
        };
    }
}
