/*
 * Declares ticket classification: a ticket is classified either from a full request or from just
 * its id, both asynchronously and with the same response type, and its stored classifications are
 * replaced from an update request.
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

namespace Valnonex.ServiceManager.Contracts.ServiceContracts
{
    public interface ITicketClassificationService
    {
        Task<TicketClassificationResponse> ClassifyTicket(TicketClassificationRequest classificationRequest);
        /// <summary>
        /// Overload that starts from a ticket id instead of a prepared request.
        /// </summary>
        Task<TicketClassificationResponse> ClassifyTicket(Guid ticketId);
        void UpdateClassifications(Guid ticketId, TicketClassificationsUpdateRequest updateRequest);
    }
}
