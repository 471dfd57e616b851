// Stand-in for the application platform: the legacy service manager's operations common to all activities.
using System;
using System.Collections.Generic;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;

namespace talnerex.SPS.Contracts.ServiceManager.ServiceContracts
{
    public interface ICommonActivityService
    {
        int GetPriorityFromImpactAndUrgency(int impact, int urgency);
        void AcceptActivities(Guid[] typeIds, Guid[] objectIds);
        void TakeOverActivities(Guid[] objectIds);
        void MarkAsReadActivities(Guid[] typeIds, Guid[] objectIds);
        void MarkAsUnreadActivities(Guid[] typeIds, Guid[] objectIds);
        void Postback(Guid typeId, Guid objectId, string comments, string commentsHtml);
        void Forward(Guid roleId, Guid userId, Guid olaId, ObjectDescriptor[] objects, string commentsHtml);
        void PauseActivities(PauseTicketsInfo info);
        void Reopen(Guid typeId, Guid objectId, string comments, string commentsHtml);
        void TrackTime(TrackTimeInfo info);
        IEnumerable<ObjectDescriptor> GetAutoClosedTickets(ObjectDescriptor activity);
        void SendEmail(Guid typeId, Guid objectId, EmailInfo email);
    }
}
