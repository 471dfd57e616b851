// Stand-in for the application platform: an e-mail to send from an e-mail descriptor (template) with its parameters and attachments.
using System;
using System.Collections.Generic;

namespace Valnonex.Email.Contracts.DataContracts
{
    public class EmailDescriptorSendInfo
    {
        public EmailReceptionKindInfo To { get; set; }

        /// <summary>The e-mail descriptor (template) the mail is made from.</summary>
        public Guid DescriptorId { get; set; }

        /// <summary>Values for the descriptor's placeholders (Subject, Body, ...).</summary>
        public Dictionary<string, object> Parameters { get; set; }

        /// <summary>Uploaded files attached to the mail.</summary>
        public Guid[] FileIds { get; set; }

        public Guid Signature { get; set; }
    }
}
