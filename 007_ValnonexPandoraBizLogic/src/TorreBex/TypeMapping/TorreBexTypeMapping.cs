/*
 * Provides a map from type name to configuration item names, read from the DwpTypes entry of the
 * Aurora config service. GetTypeMappings first probes the service connection. It loads and caches
 * the parsed mappings on the first successful call, and on each call it builds a new dictionary
 * from the cached array. LoadMappings parses each JSON array element on its own, so a bad entry is
 * logged and skipped.
 */
using Valnonex.Common;
using Valnonex.Integration.Aurora.General;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valnonex.Pandora.BizLogic.TorreBex.TypeMapping
{
    public class TorreBexTypeMapping : ITorreBexTypeMapping
    {
        #region

        private readonly IAuroraConfigService auroraConfigService;
        private readonly ILog Log;
        /// <summary>
        /// Volatile, so a reader outside the lock sees the array once another thread stores it;
        /// null means the mappings are not loaded.
        /// </summary>
        private volatile MappingConfiguration[] Mappings;
        private readonly object MappingsLock;

        #endregion

        public TorreBexTypeMapping(IAuroraConfigService auroraConfigService)
        {
            this.auroraConfigService = auroraConfigService;
            Log = LogFactory.GetLog(typeof(TorreBexTypeMapping));
            Mappings = null;
            MappingsLock = new object();
        }

        public IDictionary<string, string[]> GetTypeMappings()
        {
            // When the client cannot be obtained, the cache is cleared, so the mappings are loaded
            // again once the service responds.
            if (!ServiceConnectionIsAvailable())
            {
                Mappings = null;
                Log.Warning("Aurora config service is not available. Cannot load TorreBex type mappings.");
                return new Dictionary<string, string[]>();
            }

            if (Mappings == null)
            {
                lock (MappingsLock)
                {
                    var mappingsResult = LoadMappings();
                    // Only a non-empty result is cached; an empty load leaves Mappings null, and
                    // the next call tries again.
                    if (mappingsResult != null && mappingsResult.Length > 0)
                    {
                        Mappings = mappingsResult;
                    }
                }
            }
            // Read into a local once, so the check and the projection use the same array even if
            // another call clears the field.
            var mappings = Mappings;
            if (mappings == null)
            {
                Log.Warning("Unable to load TorreBex type mappings. LoadMappings may have returned null.");
                return new Dictionary<string, string[]>();
            }
            // Entries missing MetaData or ConfigurationItems are dropped; two entries with the
            // same MetaData.Type make ToDictionary throw.
            return mappings.Where(m => m.MetaData != null && m.ConfigurationItems != null).ToDictionary(m => m.MetaData.Type, m => m.ConfigurationItems.Select(c => c.Name).ToArray());
        }

        private MappingConfiguration[] LoadMappings()
        {
            Log.Debug("Loading TorreBex type mappings from Aurora config service");
            var mappingsJson = auroraConfigService.GetConfiguration("DwpTypes");
            var mappings = new List<MappingConfiguration>();
            // A configuration value that is not a JSON array yields an empty result.
            if (mappingsJson is JArray mappingConfigurations)
            {
                var configs = mappingConfigurations.Select(c => c.ToString());
                foreach (var config in configs)
                {
                    try
                    {
                        mappings.Add(JsonConvert.DeserializeObject<MappingConfiguration>(config)); 
                    }
                    catch (Exception ex) 
                    { 
                        Log.Error("Ingestion config file: {0} cannot be parsed", ex, config); 
                    }
                }
            }
            Log.Debug($"Loaded {mappings.Count} TorreBex type mappings from Aurora config service");
            return mappings.ToArray();
        }
        
        private bool ServiceConnectionIsAvailable()
        {
            try
            {
                // The returned client is discarded; the call only tests whether it throws.
                auroraConfigService.GetAuroraHttpClient();
                return true;
            }
            catch (Exception ex) 
            {
                Log.Error("TorreBex Service Connection is not configured", ex); 
                return false; 
            }
        }
    }

    internal class MappingConfiguration
    {
        public ConfigurationItemMetadata MetaData { get; set; }
        /// <summary>
        /// Defaults to empty, but JSON can still set it to null, and GetTypeMappings filters such
        /// entries out.
        /// </summary>
        public ConfigurationItemConfig[] ConfigurationItems { get; set; } = Array.Empty<ConfigurationItemConfig>();
    }
}
