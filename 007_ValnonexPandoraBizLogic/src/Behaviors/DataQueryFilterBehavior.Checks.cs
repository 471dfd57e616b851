/*
 * Checks a data query filter record before it is kept. The filter's data query must be a non-empty
 * ID that has a row in PDRDataQueryClassBase. Each non-blank condition must parse as a JSON object
 * or array. Any failure is thrown as a PandoraException.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Valnonex.Common;
using Valnonex.Pandora.Persistence.Contracts.Entities;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.Behaviors
{
    public partial class DataQueryFilterBehavior
    {
        /// <summary>
        /// A filter must name an existing data query, and each of its conditions must be a JSON
        /// object or array.
        /// </summary>
        private void CheckFilters(DataQueryFilterRecord dbRecord)
        {
            var dataQuery = dbRecord.DataQueryFilterBase.DataQuery;
            // An empty ID fails with no database call, because the || short-circuits; otherwise a
            // count of zero means no query class row carries that ID.
            if (dataQuery == Guid.Empty ||
                _resolver.Get<IDbProvider>().GetRecordCount("PDRDataQueryClassBase", $"[Expression-ObjectID] = '{dataQuery}'", null, true) == 0)
            {
                throw new PandoraException(true, "FilterDataQueryNotFound", "The filter's data query does not exist.");
            }

            // Blank or whitespace conditions are skipped, so a filter with no conditions passes.
            foreach (var filter in dbRecord.Filters.Where(f => !string.IsNullOrWhiteSpace(f.QueryFilter)))
            {
                try
                {
                    // A scalar such as 5 or "x" parses but is not a JContainer; throwing
                    // JsonReaderException here sends it through the same catch as malformed text.
                    if (!(JToken.Parse(filter.QueryFilter) is JContainer))
                    {
                        throw new JsonReaderException("Not an object or array");
                    }
                }
                catch (JsonReaderException ex)
                {
                    throw new PandoraException(true, "InvalidFilterCondition", "The filter condition is invalid. {0}", ex.Message);
                }
            }
        }
    }
}
