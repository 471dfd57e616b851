// Stand-in for the application platform: the values the service manager engine writes on a saved ticket.
using System;

namespace talnerex.SPS.Contracts.ServiceManager.DataContracts
{
    public class TicketBaseInfo
    {
        public Guid SLA { get; set; }
        public Guid? OLA { get; set; }
        public Guid? ResponsibleRole { get; set; }
        public Guid User { get; set; }
        public int? State { get; set; }
        public Guid? QueueProfile { get; set; }
    }
}
