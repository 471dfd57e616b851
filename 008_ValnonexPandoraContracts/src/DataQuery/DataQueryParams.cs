/*
 * Carries the target of a data query: a schema class, an optional operation, a subcollection and
 * an SQL query string.
 */
using System;

namespace Valnonex.Pandora.Contracts.DataQuery
{
    public class DataQueryParams
    {
        public string SchemaClassName { get; set; }

        public Guid? Operation { get; set; }

        public string SubCollection { get; set; }

        public string SqlQuery { get; set; }
    }
}
