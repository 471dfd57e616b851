// Stand-in for the application platform.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Valnonex.Contracts.Platform.Data;

namespace talnerex.SPS.Contracts.ServiceManager.DataContracts
{
    public class TicketCreateInfo
    {
        public AddJournalEntryInfo JournalEntry { get; set; }
        public bool SetUserFromPrincipal { get; set; }
        public Guid User { get; set; }
        public Guid ObjectID { get; set; }
        public Guid Template { get; set; }
        public Guid Category { get; set; }
        public Guid QueueProfile { get; set; }
        public int Impact { get; set; }
        public int Urgency { get; set; }
        public Guid SLA { get; set; }
        public Guid ResponsibleRole { get; set; }
    }
}
