/*
 * Data for mailing a dashboard report: the dashboard, recipients, subject, body, optional
 * signature id and the file as Base64. To starts as a new EmailReceptionKindInfo rather than null.
 */
using Valnonex.Email.Contracts.DataContracts;
using System;

namespace Valnonex.Pandora.Contracts.ContentWidget.Dashboard
{
    public class DashboardReportSendInfo
    {
        public Guid DashboardObjectId { get; set; }

        public string DashboardName { get; set; }

        public EmailReceptionKindInfo To { get; set; } = new EmailReceptionKindInfo();

        public string Subject { get; set; }

        public string Body { get; set; }

        public Guid? Signature { get; set; }

        public string FileBase64 { get; set; }
    }
}
