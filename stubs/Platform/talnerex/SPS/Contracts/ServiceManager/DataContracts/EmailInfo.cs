// Stand-in for the application platform.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Valnonex.Contracts.Platform.Data;

namespace talnerex.SPS.Contracts.ServiceManager.DataContracts
{
    public class EmailInfo
    {
        public bool SkipSplitting { get; set; }
        public bool AddRecipientsToAttachedUsers { get; set; }
        public string Subject { get; set; }
        public string MessageHTML { get; set; }
        public string ReplyMessage { get; set; }
        public bool ReplyToJournal { get; set; }
        public Guid? SignatureId { get; set; }
        public Guid[] Attachments { get; set; }
        public List<EmailRecipientInfo> EmailRecipients { get; set; }
        public string SendersEmailAddress { get; set; }
    }
}
