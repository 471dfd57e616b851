/*
 * Template values for a KB article: Featured, Restricted and VisibleInSSP flags, keywords,
 * subject, solution text, an integer type, and id arrays for org units, categories, users and
 * roles.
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
    public class KBArticleTemplate
    {
        public bool Featured { get; set; }
        public string Keywords { get; set; }
        public bool Restricted { get; set; }
        public string Solution { get; set; }
        public string Subject { get; set; }
        /// <summary>
        /// A bare int code with no named values here; it is zero when unset.
        /// </summary>
        public int Type { get; set; }
        public bool VisibleInSSP { get; set; }
        /// <summary>
        /// Each array starts null when unset, so an empty selection may arrive as null.
        /// </summary>
        public Guid[] OrgUnits { get; set; }
        public Guid[] Categories { get; set; }
        public Guid[] Users { get; set; }
        public Guid[] Roles { get; set; }
    }
}
