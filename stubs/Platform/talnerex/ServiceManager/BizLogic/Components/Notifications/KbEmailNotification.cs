// Stand-in for the legacy service manager engine of the platform: mails a knowledge base article (into the platform mail service's outbox).
using System;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;

namespace talnerex.ServiceManager.BizLogic.Components.Notifications
{
    public class KbEmailNotification
    {
        public static KbEmailNotification Instance { get; } = new KbEmailNotification();

        public void SendEmail(KbEmailInfo email)
        {
            if (email == null) throw new ArgumentNullException(nameof(email));
            if (email.KbObjId == Guid.Empty) throw new ArgumentException("No knowledge base article.", nameof(email));
            lock (Valnonex.Email.Contracts.ServiceContracts.EmailService.Outbox) Valnonex.Email.Contracts.ServiceContracts.EmailService.Outbox.Add(email);
        }
    }
}
