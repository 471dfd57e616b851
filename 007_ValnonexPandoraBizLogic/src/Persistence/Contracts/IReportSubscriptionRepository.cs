using System;
using Valnonex.Pandora.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>The users' report e-mail subscriptions.</summary>
    public interface IReportSubscriptionRepository
    {
        ReportSubscriptionData[] GetAll();

        /// <summary>Stores a subscription (a new ID when it has none).</summary>
        void AddSubscription(ReportSubscriptionData subscription);

        /// <summary>Removes a subscription of the user (subscriptions of others are left alone).</summary>
        void Unsubscribe(Guid subscriptionId, Guid userId);

        void RemoveSubscription(Guid subscriptionId);
    }
}
