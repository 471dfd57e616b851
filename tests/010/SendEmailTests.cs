/*
 * Sends mail from an incident through the mail service. The result is read from the static outbox
 * and from the incident's journal.
 */
using System;
using System.Linq;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using Valnonex.Contracts.ServiceManagement.DataContracts;
using Valnonex.Email.Contracts.ServiceContracts;
using Valnonex.Contracts.ServiceManagement.ServiceContracts;
using Xunit;

namespace Valnonex.Tests.Part010
{
    /// <summary>Mails from an incident (through the platform mail stand-in's outbox).</summary>
    public class SendEmailTests : Part010Fixture
    {
        private ISendEmailService Mail => Service<ISendEmailService>();

        [Fact]
        public void SendEmailSplitsTheAddressesAndSanitizesTheSubject()
        {
            // The outbox is a static list shared by every test, so it is cleared first. Otherwise
            // Single could also see mails sent by other tests.
            EmailService.Outbox.Clear();
            // The To string is split on semicolons and empty pieces are dropped, so three pieces
            // give two recipients.
            Mail.SendEmail(new SendEmailInfo
            {
                IncidentId = Incident,
                To = new EmailRecipientsInfo { Emails = "a@example.org; ;b@example.org" },
                CC = new EmailRecipientsInfo { Emails = "c@example.org" },
                Subject = "Status<script>x</script>",
                Text = "<p>fixed</p>"
            });

            var mail = (EmailInfo)EmailService.Outbox.Single();
            // CC is off, so only the two To addresses are used
            Assert.Equal(new[] { "a@example.org", "b@example.org" }, mail.EmailRecipients.Select(r => r.EmailAddress));
            // The script element is stripped from the subject, leaving "Status". The journal
            // stores that same cleaned subject as its comment.
            Assert.Equal("Status", mail.Subject);
            Assert.Equal("Status", Scalar($"SELECT Comments FROM JournalEntry WHERE ObjectID = '{Incident}'"));
        }

        [Fact]
        public void AMailWithoutRecipientsIsRefused()
        {
            // An empty recipient list makes SendEmail throw ServiceManagerException.
            Assert.Throws<Valnonex.Common.ServiceManagerException>(() => Mail.SendEmail(new SendEmailInfo
            {
                IncidentId = Incident, To = new EmailRecipientsInfo(), Subject = "x"
            }));
        }
    }
}
