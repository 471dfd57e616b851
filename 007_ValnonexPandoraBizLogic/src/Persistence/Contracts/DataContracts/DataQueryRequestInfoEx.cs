using System;
using Valnonex.Pandora.Contracts.DataQuery;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts.DataContracts
{
    /// <summary>A query request with what the runtime repository needs to build the query: the columns and the filters in force.</summary>
    public class DataQueryRequestInfoEx : DataQueryRequestInfo
    {
        /// <summary>The columns to read (expression and result column name in Key).</summary>
        public QueryColumn[] QueryColumns { get; set; }

        /// <summary>An extra condition (ASQL) the caller adds, e.g. the object the rows belong to.</summary>
        public string AdditionalFilter { get; set; }

        /// <summary>The condition (ASQL) stored with the data query.</summary>
        public string PrimaryFilter { get; set; }

        /// <summary>The stored filters the request names, joined by <see cref="DataQueryRequestInfo.FiltersOperator"/>.</summary>
        public QueryFilterGroup[] AttachedFilterGroups { get; set; }

        /// <summary>Rows related to a fragment: the fragment's class, its relation attribute and the fragment ID.</summary>
        public string RelationBaseClassName { get; set; }

        public string RelationName { get; set; }

        public Guid RelationBaseId { get; set; }

        /// <summary>IDs (comma-separated) related in the dialog but not saved yet; they count as related.</summary>
        public string AddedRelations { get; set; }

        /// <summary>The relation holds object IDs ([Expression-ObjectID]) rather than fragment IDs.</summary>
        public bool UseObjectId { get; set; }
    }
}
