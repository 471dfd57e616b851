/*
 * Stores background operations as rows of the AsyncOperation table through SqlDb. Start inserts a
 * row with progress 0 and a start time and returns its new ID. Update writes the status text and
 * the percentage, and sets a finish time once the percentage reaches 100. Delete removes the row.
 * Both Update and Delete need the ID that Start returned.
 */
using System;
using System.Collections.Generic;
using Stubs.Data;
using Valnonex.Pandora.Persistence.Contracts;

namespace Valnonex.Pandora.ServiceStore.Persistence
{
    /// <summary>
    /// Keeps the background operations in the AsyncOperation table.
    /// </summary>
    public class AsyncOperationRepository : IAsyncOperationRepository
    {
        /// <summary>
        /// A user-started operation records its initiator and stores NULL as its roles.
        /// </summary>
        public Guid Start(string name, string statusDetails, string cancellationUrl, Guid initiatorUserId)
            => Insert(name, statusDetails, cancellationUrl, initiatorUserId, null);

        /// <summary>
        /// A role-bound operation records Guid.Empty as its initiator and its roles as a
        /// comma-separated list; a null list is stored as an empty string.
        /// </summary>
        public Guid Start(string name, string statusDetails, string cancellationUrl, List<Guid> allowedRoles)
            => Insert(name, statusDetails, cancellationUrl, Guid.Empty, string.Join(",", allowedRoles ?? new List<Guid>()));

        public void Update(Guid id, string statusDetails, int percentage)
        {
            // FinishTime is recomputed on every update: a progress of 100 or more stamps the
            // current UTC time, and a lower one sets it back to NULL, so 100 followed by 50 leaves
            // no finish time.
            var count = SqlDb.Execute(
                "UPDATE AsyncOperation SET StatusDetails = @status, Progress = @progress, FinishTime = CASE WHEN @progress >= 100 THEN GETUTCDATE() ELSE NULL END WHERE ID = @id",
                new Dictionary<string, object> { { "@id", id }, { "@status", statusDetails }, { "@progress", percentage } });
            // Zero affected rows means no row has this ID, so an unknown ID raises an error
            // instead of being ignored.
            if (count == 0)
                throw new KeyNotFoundException($"Background operation {id} does not exist.");
        }

        /// <summary>
        /// Unlike Update, deleting an unknown ID affects no rows and raises nothing.
        /// </summary>
        public void Delete(Guid id)
            => SqlDb.Execute("DELETE FROM AsyncOperation WHERE ID = @id", new Dictionary<string, object> { { "@id", id } });

        private static Guid Insert(string name, string statusDetails, string cancellationUrl, Guid initiator, string allowedRoles)
        {
            // The ID is generated here rather than by the database, so it can be returned without
            // reading the row back.
            var id = Guid.NewGuid();
            SqlDb.Execute(
                "INSERT INTO AsyncOperation (ID, Name, StatusDetails, CancellationUrl, InitiatedBy, AllowedRoles, Progress, StartTime) VALUES (@id, @name, @status, @url, @initiator, @roles, 0, GETUTCDATE())",
                new Dictionary<string, object>
                {
                    { "@id", id }, { "@name", name }, { "@status", statusDetails }, { "@url", cancellationUrl },
                    { "@initiator", initiator }, { "@roles", allowedRoles },
                });
            return id;
        }
    }
}
