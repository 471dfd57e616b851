/*
 * Returns a base KB article together with its localized versions, both typed as KBLocalizedArticle
 * from the talnerex BizLogic contracts.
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
    public class KBLocalizedArticlesResult
    {
        public talnerex.ServiceManager.BizLogic.Contracts.Data.KBArticle.KBLocalizedArticle BaseArticle { get; set; }
        /// <summary>
        /// The base is held apart from this array as a single object, and this class does not say
        /// whether the array also contains it.
        /// </summary>
        public talnerex.ServiceManager.BizLogic.Contracts.Data.KBArticle.KBLocalizedArticle[] LocalizedArticles { get; set; }
    }
}
