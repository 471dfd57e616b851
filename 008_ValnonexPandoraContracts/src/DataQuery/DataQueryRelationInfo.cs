/*
 * Extends a data query request with the context of a relation lookup: the owning object and
 * fragment, the entity class and type, the relation name, pending added and removed relations,
 * filters, and archive flags. ClientTimeOffset is nullable, so a missing offset is distinct from
 * zero. The added and removed relations and the sub-filters travel as single strings.
 */
using Valnonex.Pandora.Contracts.DataQuery.Filter;
using System;

namespace Valnonex.Pandora.Contracts.DataQuery
{
    public class DataQueryRelationInfo : DataQueryRequest
    {
        public string DataQueryName { get; set; }
        public Guid ObjectId { get; set; }
        public Guid FragmentId { get; set; }
        public string EntityClassName { get; set; }
        public string EntityTypeName { get; set; }
        public string RelationName { get; set; }
        public string LookupFor { get; set; }
        public string AddedRelations { get; set; }
        public string RemovedRelations { get; set; }
        public string WhereExpression { get; set; }
        public DataQueryFilterExpression FilterExpression { get; set; }
        public bool ResetFilter { get; set; }
        public QueryFilterGroup AdditionalFilter { get; set; }
        public int? ClientTimeOffset { get; set; }
        public bool Archived { get; set; }
        public bool UseObjectId { get; set; }
        public string SubFilters { get; set; }
    }
}
