/*
 * Defines the word-matching modes a KbArticleSearchPortalRequest carries in its SearchCondition
 * property, with fixed numbers 0 to 2.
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
    /// <summary>How the words of a portal search expression must occur in an article.</summary>
    public enum SearchCriteriaCondition
    {
        /// <summary>
        /// Because it is 0, AllWords is the default for any SearchCondition field that a caller
        /// does not set.
        /// </summary>
        AllWords = 0,
        AnyWord = 1,
        ExactPhrase = 2
    }
}
