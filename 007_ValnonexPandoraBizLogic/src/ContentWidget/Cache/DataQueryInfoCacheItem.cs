/*
 * Holds one cached data query with its cache settings, per-column title localizations, display
 * expressions for relation columns and the LCIDs whose schema has been loaded. The copy
 * constructor builds new containers, so the copy's dictionaries and list can change without
 * touching the source's.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Pandora.Contracts.DataQuery;
using Valnonex.Pandora.Contracts.Internationalization;

namespace Valnonex.Pandora.BizLogic.ContentWidget.Cache
{
    public class DataQueryInfoCacheItem
    {
        public DataQueryInfo DataQuery { get; set; }
        public DataQueryCacheInfo CacheInfo { get; set; }
        public Dictionary<Guid, LocalizationStringValue[]> TitleLocalization { get; set; }
        public Dictionary<Guid, string> RelationColumnsDisplayExpressions { get; set; }
        public List<int> LoadedSchemaLcid { get; set; }

        public DataQueryInfoCacheItem()
        {
        }

        public DataQueryInfoCacheItem(DataQueryInfoCacheItem source)
        {
            DataQuery = new DataQueryInfo(source.DataQuery);
            CacheInfo = new DataQueryCacheInfo(source.CacheInfo);
            // A null collection stays null through the ?. operator. Otherwise each localization
            // array is rebuilt element by element through the LocalizationStringValue copy
            // constructor, and the display-expression strings and LCID ints are carried into new
            // containers.
            TitleLocalization = source.TitleLocalization?.ToDictionary(
                t => t.Key,
                t => t.Value.Select(v => new LocalizationStringValue(v)).ToArray());
            RelationColumnsDisplayExpressions = source.RelationColumnsDisplayExpressions?.ToDictionary(
                t => t.Key,
                t => t.Value);
            LoadedSchemaLcid = source.LoadedSchemaLcid?.ToList();
        }
    }
}
