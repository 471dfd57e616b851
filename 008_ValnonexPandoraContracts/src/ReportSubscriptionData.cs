/*
 * Settings for a recurring report subscription: output format and layout flags, theme, filters as
 * a single string, email recipients, subject, message, optional signature and recurrence numbers.
 */
using System;

namespace Valnonex.Pandora.Contracts
{
    using Valnonex.Email.Contracts.DataContracts;

    public class ReportSubscriptionData
    {
        public Guid Id { get; set; }

        public Guid Owner { get; set; }

        public string Format { get; set; }

        public bool IsLandscape { get; set; }

        public bool IncludeHeaderAndFooter { get; set; }

        public bool UseHighContrast { get; set; }

        public Guid ThemeObjectId { get; set; }

        public string Filters { get; set; }

        public Guid ReportId { get; set; }

        /// <summary>
        /// Initialized to an empty EmailReceptionKindInfo, so To is not null on a new instance
        /// unless it is later set to null.
        /// </summary>
        public EmailReceptionKindInfo To { get; set; } = new EmailReceptionKindInfo();

        public string Subject { get; set; }

        public string Message { get; set; }

        public Guid? Signature { get; set; }

        public int Recurrence { get; set; }

        public int RecurrenceDay { get; set; }

        public int WeekFrequency { get; set; }

        public string ApplicationName { get; set; }
    }
}
