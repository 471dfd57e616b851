/*
 * Describes one SaaS application to import: its identifiers and source tool, descriptive and
 * policy texts, user counts, dates, a State kept as text, and nested lists of sources and monthly
 * user statistics.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// A SaaS application to import.
    /// </summary>
    public class SaaSApplicationRecord
    {
        public string ID { get; set; }
        public string SourceTool { get; set; }
        public string SourceID { get; set; }
        public string Name { get; set; }
        public string Publisher { get; set; }
        public string Category { get; set; }
        public string PortfolioType { get; set; }
        public int Users { get; set; }
        public int ActiveUsers { get; set; }
        /// <summary>
        /// LastUsed and DiscoveredAt are both nullable, so an import may leave either date unknown.
        /// </summary>
        public DateTime? LastUsed { get; set; }
        public DateTime? DiscoveredAt { get; set; }
        public string Description { get; set; }
        public string Website { get; set; }
        public string About { get; set; }
        public string Security { get; set; }
        public string Gdpr { get; set; }
        public string Pricing { get; set; }
        public string Terms { get; set; }
        public string Privacy { get; set; }
        public string Cookies { get; set; }
        public string State { get; set; }
        /// <summary>
        /// Sources and UsersStats have no initialiser and stay null unless set.
        /// </summary>
        public List<SaaSApplicationSource> Sources { get; set; }
        public List<SaaSUsersStat> UsersStats { get; set; }
    }
}
