/*
 * Declares eight synchronous members that take an identifier, a flag or an info object and return
 * or accept data contracts for tickets, queues, users, templates, categories and SLAs. Nothing in
 * the contract fixes an order of calls.
 */
using System;
using talnerex.ServiceManager.Common;
using Valnonex.Contracts.ServiceManagement.DataContracts;
using Valnonex.Contracts.ServiceManagement.DataContracts.EQM;

namespace Valnonex.Contracts.ServiceManagement.ServiceContracts
{
    public interface IActivityService
    {
        ActivityTicketInfo GetTicketInfo(Guid ticketId);
        /// <summary>
        /// Differs from GetTicketInfo by its second argument, a flag the caller sets for each call.
        /// </summary>
        ActivityTicketInfo GetActivityInfo(Guid objectId, bool loadDetails);
        void UpdateQueueProfile(ActivityQueueInfo info);
        UserDetailsInfo GetUserDetails(Guid userId);
        ChangeTemplateInfo GetDefaultChangeTemplate();
        QuickCallTemplateInfo GetQuickCallTemplateInfo(Guid quickCallId);
        CategoryInfo GetCategoryInfo(Guid categoryId);
        SlaInfo GetSuitableSLAsForTicket(TicketInfoForSla ticket);
    }
}
