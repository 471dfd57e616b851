/*
 * Declares ticket operations. Most act on arrays of ids or on request objects and return nothing,
 * Create returns a Guid and GetTicketEntityType returns a string.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using Valnonex.Contracts.Platform.Data;
using Valnonex.Contracts.ServiceManagement.DataContracts;
using Valnonex.Contracts.ServiceManagement.DataContracts.EQM;
using Valnonex.Contracts.ServiceManagement.DataContracts.TimeTracking;
using Valnonex.Contracts.ServiceManagement.DataContracts.CallTracker;
using Valnonex.Contracts.ServiceManagement.DataContracts.SearchTickets;
using Valnonex.ServiceManager.Contracts.DataContracts;

namespace Valnonex.Contracts.ServiceManagement.ServiceContracts
{
    public interface ITicketManagementService
    {
        /// <summary>
        /// The ticket type is a separate argument from the create info and is given on every call.
        /// </summary>
        Guid Create(TicketType ticketType, TicketCreateInfo info);
        void Accept(Guid[] ids);
        void TakeOver(Guid[] ticketIds);
        void MarkAsRead(Guid[] ids);
        void MarkAsUnread(Guid[] ids);
        /// <summary>
        /// Acts on one ticket id plus a comment string, unlike the array-based members around it.
        /// </summary>
        void ReturnToRole(Guid ticketId, string comments);
        void Forward(ForwardTicketsInfo data);
        void Close(CloseIncidentsInfo data);
        void Pause(RequestPauseTicketsInfo data);
        void Reopen(RequestReopenTicketsInfo data);
        void TrackWorkingTime(TrackTimeTicketsInfo data);
        void SetDeadline(DeadlineTicketRequest data);
        void SetRecurrency(RecurrencyTicketRequest data);
        /// <summary>
        /// Returns the entity type as a string, not an enum.
        /// </summary>
        string GetTicketEntityType(Guid ticketId);
    }
}
