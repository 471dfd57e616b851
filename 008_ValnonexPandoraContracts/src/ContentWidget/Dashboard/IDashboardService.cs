/*
 * Declares dashboard operations, most keyed by navigation id: create, which returns a Guid; update
 * from a JsonDataRow; delete, publish, and removal of customization or personalization; report
 * sending, look and audience updates; and report subscriptions with their limits.
 */
using Valnonex.Pandora.Contracts.ContentWidget.Widget;
using Valnonex.Persistence.Contracts;
using Valnonex.Pandora.Contracts.Generic;
using System;

namespace Valnonex.Pandora.Contracts.ContentWidget.Dashboard
{
    public interface IDashboardService
    {
        Guid Create(DashboardCreateRequest data);

        void Update(JsonDataRow navigationData);

        void Delete(Guid navigationId);

        void Publish(Guid navigationId);

        void RemoveCustomization(Guid navigationId);

        void RemovePersonalization(Guid navigationId);

        void SendReport(DashboardReportSendInfo sendInfo);

        void SetUiLook(Guid navigationId);

        void UpdateAudience(DashboardAudienceInfo audienceInfo);

        void Subscribe(ReportSubscriptionData subscriptionInfo);

        void RemoveSubscription(Guid subscriptionId);

        void Unsubscribe(Guid subscriptionId);

        SubscriptionLimitInfo GetSubscriptionLimitInfo();

        int GetReportSubscriptionLimit();

        ReportSubscriptionData[] GetSubscriptions();

        /// <summary>
        /// Unlike the other calls, this one takes the dashboard's object id rather than a
        /// navigation id.
        /// </summary>
        bool CanBeModified(Guid dashboardObjectId);
    }
}
