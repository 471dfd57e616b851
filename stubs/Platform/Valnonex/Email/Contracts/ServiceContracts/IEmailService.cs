// Stand-in for the application platform: sends e-mails.
using System;
using Valnonex.Email.Contracts.DataContracts;

namespace Valnonex.Email.Contracts.ServiceContracts
{
    public interface IEmailService
    {
        void SendEmail(EmailDescriptorSendInfo sendInfo);

        /// <summary>Sends a stored e-mail object again.</summary>
        void Resend(Guid emailObjectId);
    }
}
