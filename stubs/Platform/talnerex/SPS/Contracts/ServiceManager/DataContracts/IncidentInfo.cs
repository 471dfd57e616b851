// Stand-in for the application platform: the values the service manager engine writes on a new ticket.
using System;

namespace talnerex.SPS.Contracts.ServiceManager.DataContracts
{
    public class IncidentInfo : TicketBaseInfo
    {
        public Guid Category { get; set; }
        public Guid Template { get; set; }
    }
}
