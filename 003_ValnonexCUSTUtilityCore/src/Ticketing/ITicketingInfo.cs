using System;

namespace Valnonex.CUSTUtility.Core.Ticketing
{
    /// <summary>Kind, type, object and number of a ticket-like object.</summary>
    public interface ITicketingInfo
    {
        TicketingKind Kind { get; set; }
        Guid TypeId { get; set; }
        Guid ObjectId { get; set; }
        string TicketNumber { get; set; }
    }
}
