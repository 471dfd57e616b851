using talnerex.SPS.Utility;
using Valnonex.Integration.Aurora.General;
using Valnonex.Integration.Search.Contracts;
using Valnonex.Pandora.Contracts.Search;
using Valnonex.Persistence.Contracts;
using Valnonex.ServiceRepository.Contracts.Settings;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Linq;

namespace Valnonex.Pandora.BizLogic
{
    /// <summary>Service that provides information about whether hamlet search is available for specific application or not</summary>
    internal class HamletAvailabilityService : IHamletAvailabilityService
    {
        /// <summary>External search service</summary>
        private readonly IExternalSearchService _externalSearchService;

        /// <summary>Common service for aurora apps</summary>
        private readonly IAuroraConfigService _auroraConfigService;

        /// <summary>Database provider</summary>
        private readonly IDbProvider _dbProvider;

        /// <summary>Global settings</summary>
        private IGlobalConfiguration _globalSettings;

        /// <summary>Constructor</summary>
        /// <param name="externalSearchService">External search service</param>
        /// <param name="auroraConfigService">Object to get aurora apps' config</param>
        /// <param name="dbProvider">Database provider</param>
        /// <param name="globalSettings">global settings</param>
        public HamletAvailabilityService(IExternalSearchService externalSearchService, IAuroraConfigService auroraConfigService, IDbProvider dbProvider, IGlobalConfiguration globalSettings)
        {
            _externalSearchService = externalSearchService;
            _auroraConfigService = auroraConfigService;
            _dbProvider = dbProvider;
            _globalSettings = globalSettings;
        }

        /// <summary>Determines whether hamlet search is enabled or not for specified app</summary>
        /// <param name="applicationId">App id to check</param>
        public bool IsHamletEnabled(Guid applicationId)
        {
            // The application's SearchEngine column is read, and a missing or unparsable value
            // falls back to 1, cast to SearchEngineType.
            SearchEngineType[] appSearchEngineTypes = _dbProvider.GetData("PDRApplicationClassBase", "SearchEngine", $"ID = '{applicationId}'", (DataRow row) => (SearchEngineType)ConvertHelper.ParseInt(row["SearchEngine"], 1)).ToArray();
            // When no row matches the id, SQLS is assumed, so an unknown application still goes
            // through the global switch and the app list below.
            SearchEngineType applicationSearchEngineType = appSearchEngineTypes.Length != 0 ? appSearchEngineTypes[0] : SearchEngineType.SQLS;
            return IsHamletEnabled(applicationId, applicationSearchEngineType);
        }

        /// <summary>
        /// Determines whether hamlet search is enabled, or not for a specified app.
        /// This overload is used when application search engine type is known.
        /// </summary>
        /// <param name="applicationId">App id to check</param>
        /// <param name="appSearchEngineType">The type of hamlet search for this app</param>
        public bool IsHamletEnabled(Guid applicationId, SearchEngineType appSearchEngineType)
        {
            // PSQLMeilisearch ignores the global DisableHamletSearch setting, SQLS is allowed only
            // when that setting is off, and every other engine type returns false before the
            // configuration is read.
            if (!_externalSearchService.IsAvailable || !((!_globalSettings.General.DisableHamletSearch && appSearchEngineType == SearchEngineType.SQLS) || appSearchEngineType == SearchEngineType.PSQLMeilisearch))
            {
                return false;
            }

            // A DwpApps configuration that is not a JSON array becomes null here, and the
            // comparison with true then returns false.
            var apps = _auroraConfigService.GetConfiguration("DwpApps") as JArray;
            // Each entry needs a parsable "id" and a "searchEnabled" value, because an entry
            // missing either throws instead of being skipped. The first matching enabled entry
            // decides the result.
            return apps?.Any(a => applicationId.Equals(Guid.Parse(a["id"].Value<string>())) && a["searchEnabled"].Value<bool>()) == true;
        }
    }
}
