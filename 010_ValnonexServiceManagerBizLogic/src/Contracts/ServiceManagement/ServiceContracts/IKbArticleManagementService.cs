/*
 * Declares the knowledge-base article contract: lookups by id, two search entry points with
 * separate request and result types, a category list, a cache reset and creation of articles from
 * closed activities.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using Valnonex.Contracts.Platform.Data;
using Valnonex.Contracts.ServiceManagement.DataContracts;
using Valnonex.Contracts.ServiceManagement.DataContracts.EQM;
using Valnonex.Contracts.ServiceManagement.DataContracts.TimeTracking;
using Valnonex.Contracts.ServiceManagement.DataContracts.CallTracker;
using Valnonex.Contracts.ServiceManagement.DataContracts.SearchTickets;
using Valnonex.ServiceManager.Contracts.DataContracts;

namespace Valnonex.Contracts.ServiceManagement.ServiceContracts
{
    public interface IKbArticleManagementService
    {
        KBLocalizedArticlesResult GetKbLocalizedArticles(Guid id);
        void CreateKbArticleForClosedActivities(Guid[] activityObjectIds);
        KbArticleSearchResult Search(KbArticleSearchRequest data);
        KbArticleSearchPortalResult SearchInPortal(KbArticleSearchPortalRequest request);
        /// <summary>
        /// Takes raw string input rather than a request object.
        /// </summary>
        KbArticleCheckResult Check(string data);
        IEnumerable<KbArticleCategoryNavigationItem> GetKbArticleCategories();
        /// <summary>
        /// Takes nothing and returns nothing, so a caller learns of no outcome other than an
        /// exception.
        /// </summary>
        void ClearCache();
        KbArticleSolutionDetailsResult GetSolutionDetails(Guid articleId);
        /// <summary>
        /// Overloads the Guid version with a request object; both return the same result type.
        /// </summary>
        KbArticleSolutionDetailsResult GetSolutionDetails(SolutionDetailsRequest req);
        CategoriesTagsResult GetCategoriesTags(Guid[] ids);
        KBArticleTemplate GetKbArticleTemplate(Guid id);
    }
}
