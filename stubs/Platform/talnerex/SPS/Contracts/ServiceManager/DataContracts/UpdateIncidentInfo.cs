// Stand-in for the application platform.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Valnonex.Contracts.Platform.Data;

namespace talnerex.SPS.Contracts.ServiceManager.DataContracts
{
    public class UpdateIncidentInfo
    {
        public Guid Id { get; set; }
        public TicketType ActivityTicketType { get; set; }
        public Guid SLA { get; set; }
        public Guid Category { get; set; }
        public bool RecalculateResponsibleRole { get; set; }
        public bool NewInformationReceived { get; set; }
        public Guid QueueProfile { get; set; }
        public Guid ResponsibleRole { get; set; }
        public int Priority { get; set; }
    }
}
