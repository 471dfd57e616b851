// Stand-in for the application platform: the ticket data the service level agreements are chosen by.
using System;

namespace talnerex.SPS.Contracts.ServiceManager.DataContracts
{
    public class TicketInfo
    {
        public TicketType TicketType { get; set; }
        public int Priority { get; set; }
        public Guid Category { get; set; }
        public Guid Service { get; set; }
        public Guid Asset { get; set; }
        public DateTime CreatedDate { get; set; }
    }
}
