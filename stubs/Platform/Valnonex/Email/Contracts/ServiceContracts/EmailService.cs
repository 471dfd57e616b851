// Stand-in for the application platform: no mail server is reached here; mails are put in this process's outbox.
using System;
using System.Collections.Generic;
using Valnonex.Email.Contracts.DataContracts;

namespace Valnonex.Email.Contracts.ServiceContracts
{
    public class EmailService : IEmailService
    {
        /// <summary>The mails sent (a send info) and sent again (the e-mail object's id), in order.</summary>
        public static readonly List<object> Outbox = new List<object>();

        public void SendEmail(EmailDescriptorSendInfo sendInfo)
        {
            if (sendInfo == null) throw new ArgumentNullException(nameof(sendInfo));
            lock (Outbox) Outbox.Add(sendInfo);
        }

        public void Resend(Guid emailObjectId)
        {
            lock (Outbox) Outbox.Add(emailObjectId);
        }
    }
}
