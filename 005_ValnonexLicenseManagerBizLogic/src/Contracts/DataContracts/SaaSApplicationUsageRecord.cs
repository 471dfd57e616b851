/*
 * Describes one usage of a SaaS application to import: the application as text, a name, e-mail,
 * department and country, a nullable last-activity date and the sources that reported the usage.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// A usage of a SaaS application to import.
    /// </summary>
    public class SaaSApplicationUsageRecord
    {
        public string ID { get; set; }
        public string Application { get; set; }
        public string SourceID { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Department { get; set; }
        public string Country { get; set; }
        public DateTime? LastActivity { get; set; }
        public List<SaaSApplicationSource> Sources { get; set; }
    }
}
