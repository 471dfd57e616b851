/*
 * Stores report subscriptions as JSON in PDRReportSubscription and copies ID and Owner into their
 * own columns so that deletes can filter on them. Reading returns every row's JSON deserialized
 * back into a subscription.
 */
using System;
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence
{
    /// <summary>Subscriptions in table PDRReportSubscription (ID, Owner, Data = the subscription as JSON).</summary>
    public class ReportSubscriptionRepository : RepositoryBase, IReportSubscriptionRepository
    {
        public ReportSubscriptionRepository(IDbProvider dbProvider) : base(dbProvider)
        {
        }

        public ReportSubscriptionData[] GetAll() =>
            Sql("SELECT Data FROM PDRReportSubscription").Rows.Cast<DataRow>()
                .Select(r => JsonConvert.DeserializeObject<ReportSubscriptionData>((string)r["Data"])).ToArray();

        public void AddSubscription(ReportSubscriptionData subscription)
        {
            // The ID is filled in before serializing, so the ID column and the JSON carry the same
            // value, and the caller's object gets it too.
            if (subscription.Id == Guid.Empty) subscription.Id = Guid.NewGuid();
            Sql("INSERT INTO PDRReportSubscription (ID, Owner, Data) VALUES (@id, @owner, @data)",
                ("@id", subscription.Id), ("@owner", subscription.Owner), ("@data", JsonConvert.SerializeObject(subscription)));
        }

        /// <summary>
        /// Deletes only when the given user owns the subscription. A different user ID matches no
        /// row and removes nothing.
        /// </summary>
        public void Unsubscribe(Guid subscriptionId, Guid userId) =>
            Sql("DELETE FROM PDRReportSubscription WHERE ID = @id AND Owner = @owner", ("@id", subscriptionId), ("@owner", userId));

        /// <summary>
        /// Deletes by ID alone, whoever the owner is.
        /// </summary>
        public void RemoveSubscription(Guid subscriptionId) => Sql("DELETE FROM PDRReportSubscription WHERE ID = @id", ("@id", subscriptionId));
    }
}
