/*
 * Describes a Kb article search by text, keywords, subject, category, ticket number, state and
 * type, together with a SearchLogicalOperator value, a count field and several boolean switches.
 * Each property is independent, and the class enforces no relation between them.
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
    public class KbArticleSearchRequest
    {
        public string ApplicationName { get; set; }
        public bool OnlyPublishedToSSP { get; set; }
        public string TicketNumber { get; set; }
        public string Text { get; set; }
        public string Keywords { get; set; }
        public string Subject { get; set; }
        public string CategoryName { get; set; }
        public bool ExcludeOldVersions { get; set; }
        public int State { get; set; }
        /// <summary>
        /// TypeNotSet and the nullable Type are separate members, so a caller can set both, neither
        /// or one. A null Type is distinct from 0.
        /// </summary>
        public bool TypeNotSet { get; set; }
        public int? Type { get; set; }
        public talnerex.SPS.Contracts.Base.CommonTypes.SearchLogicalOperator Operator { get; set; }
        /// <summary>
        /// Defaults to 0 when unassigned.
        /// </summary>
        public int MaxItemsCount { get; set; }
    }
}
