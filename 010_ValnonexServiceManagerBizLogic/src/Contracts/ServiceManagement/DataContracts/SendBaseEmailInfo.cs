/*
 * Holds the content of an outgoing email: To, CC and BCC recipient sets, switches for CC and BCC,
 * subject, body and reply text, an optional signature, attachment IDs and a sender address.
 * SendEmailInfo extends it with incident-related fields.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using Valnonex.Contracts.Platform.Data;
using Valnonex.Contracts.ServiceManagement.DataContracts.EQM;
using Valnonex.Contracts.ServiceManagement.DataContracts.TimeTracking;
using Valnonex.Contracts.ServiceManagement.DataContracts.CallTracker;
using Valnonex.Contracts.ServiceManagement.DataContracts.SearchTickets;
using Valnonex.ServiceManager.Contracts.DataContracts;

namespace Valnonex.Contracts.ServiceManagement.DataContracts
{
    public class SendBaseEmailInfo
    {
        public EmailRecipientsInfo To { get; set; }
        public EmailRecipientsInfo CC { get; set; }
        public EmailRecipientsInfo BCC { get; set; }
        /// <summary>
        /// The CC and BCC recipient objects exist independently of these flags, so a caller can
        /// fill CC while IsActiveCC is false.
        /// </summary>
        public bool IsActiveCC { get; set; }
        public bool IsActiveBCC { get; set; }
        public string Subject { get; set; }
        public string Text { get; set; }
        public string ReplyText { get; set; }
        public bool ReplyToJournal { get; set; }
        public Guid? Signature { get; set; }
        public Guid[] Attachments { get; set; }
        public string SendersEmailAddress { get; set; }
    }
}
