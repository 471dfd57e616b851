/*
 * Builds a report-access token from three claims and passes them to the token service with the
 * caller's lifetime in minutes. The first claim is the report root folder, read from settings and
 * cached per instance. The second lists the custom report folder names taken from actions. The
 * third lists the lowercased names of those supplied applications that the navigation service
 * reports as having a reports navigation item.
 */
using System.Diagnostics;
using System.Linq;

using Valnonex.Auth.Contracts.ApiToken;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.Reports;

using talnerex.SPS.Config;

namespace Valnonex.Pandora.BizLogic.Reports
{
    /// <summary>
    /// ReportService
    /// </summary>
    public class ReportService : IReportService
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly INavigationService navigationService;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IActionService actionService;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IApiTokenService apiTokenService;
        /// <summary>
        /// Null until ReportsRootFolderName is first read, then holds the setting with every "/"
        /// removed; for example, "/Reports/" becomes "Reports".
        /// </summary>
        private string _reportsRootFolderName;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="navigationService">navigationService</param>
        /// <param name="actionService">actionService</param>
        /// <param name="apiTokenService">apiTokenService</param>
        public ReportService(INavigationService navigationService, IActionService actionService, IApiTokenService apiTokenService)
        {
            this.navigationService = navigationService;
            this.actionService = actionService;
            this.apiTokenService = apiTokenService;
        }

        /// <summary>
        /// Gets reports root folder name
        /// </summary>
        /// <returns>reports root folder name</returns>
        private string ReportsRootFolderName => _reportsRootFolderName
            ?? (_reportsRootFolderName = Provider.Settings.GetString("talnerex.SPS.ReportingServices-rootFolder", "RENVILIO").Replace("/", string.Empty));

        /// <summary>
        /// CreateReportToken a JWT token containing the report roor folder name, custom reports folders, accessible applications
        /// </summary>
        /// <param name="expirationMinutes">expirationMinutes</param>
        /// <param name="applications">applications</param>
        /// <returns>JWT</returns>
        public string CreateReportToken(int expirationMinutes, ApplicationItem[] applications)
        {
            // Keyed by application Id, so ToDictionary throws if two supplied applications share
            // an Id.
            var dictAppItems = applications.ToDictionary(appItem => appItem.Id, appItem => appItem.Name.ToLower());
            // The predicate skips null ids and ids not in the supplied array. Every id returned is
            // then mapped back to its lowercased name, so no matches give an empty string.
            string accessibleApplications = string.Join(",", navigationService.GetApplicationIdsContainsReportsNavigationItem(appId => appId.HasValue && dictAppItems.ContainsKey(appId.Value)).Select(appId => dictAppItems[appId]));
            // Drops the prefix from each action name, e.g. "SSRSCustomReportsFolder_Finance" gives
            // "Finance", and removes duplicates before joining with commas.
            string customReports = string.Join(",", actionService.GetActionsWithCustomReportsFolder().Select(act => act.Name.Substring("SSRSCustomReportsFolder_".Length)).Distinct());

            var claims = new[]
            {
                    new System.Security.Claims.Claim("ReportsRootFolderName",ReportsRootFolderName),
                    new System.Security.Claims.Claim("CustomReportsFolderNames",customReports),
                    new System.Security.Claims.Claim("AccessibleApplications",accessibleApplications)
            };
            return apiTokenService.CreateToken(claims, expirationMinutes);
        }
    }
}
