/*
 * Asks for the localization of one data query. It carries flags for which extra localization sets
 * to load, plus a map from id to translations that are already loaded.
 */
using Valnonex.Pandora.Contracts.Internationalization;
using System;
using System.Collections.Generic;

namespace Valnonex.Pandora.Contracts.DataQuery
{
    public class DataQueryLocalizationRequest
    {
        public Guid QueryId { get; set; }
        public bool LoadCiTableLocalization { get; set; }
        public bool LoadSchemaLocalization { get; set; }
        public Dictionary<Guid, LocalizationStringValue[]> LoadedLocalization { get; set; }
    }

}
