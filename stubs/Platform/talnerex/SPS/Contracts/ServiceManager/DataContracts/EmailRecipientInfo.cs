// Stand-in for the application platform.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Valnonex.Contracts.Platform.Data;

namespace talnerex.SPS.Contracts.ServiceManager.DataContracts
{
    public class EmailRecipientInfo
    {
        public Guid ObjectId { get; set; }
        public Guid TypeId { get; set; }
        public talnerex.SPS.Contracts.Alerting.ReceptionKind ReceptionKind { get; set; }
        public string EmailAddress { get; set; }
    }
}
