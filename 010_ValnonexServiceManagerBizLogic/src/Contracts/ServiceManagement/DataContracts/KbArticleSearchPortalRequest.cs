/*
 * Gathers the inputs of a paged Kb article search: a text expression with its word-matching mode,
 * article filters, a sort key and paging values. Every member is a plain auto-property with no
 * checks.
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
    public class KbArticleSearchPortalRequest
    {
        public string SearchExpression { get; set; }
        /// <summary>
        /// Left unset, this is AllWords, the enum's 0 member.
        /// </summary>
        public SearchCriteriaCondition SearchCondition { get; set; }
        public string ArticleId { get; set; }
        public int ArticleType { get; set; }
        public bool IsExcludeOldArticles { get; set; }
        /// <summary>
        /// Reads as Guid.Empty when unassigned, and the class itself draws no line between that and
        /// a real category.
        /// </summary>
        public Guid CategoryId { get; set; }
        public string OrderBy { get; set; }
        public int PageSize { get; set; }
        public int PageIndex { get; set; }
    }
}
