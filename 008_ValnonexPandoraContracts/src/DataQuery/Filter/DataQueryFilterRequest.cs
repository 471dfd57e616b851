/*
 * Criteria for selecting saved filters. The nullable flags and owner id may stay null, while
 * RelatedDataQuery and RelatedDatasetView default to Guid.Empty.
 */
using System;

namespace Valnonex.Pandora.Contracts.DataQuery.Filter
{
    public class DataQueryFilterRequest
    {
        public Guid? OwnerId { get; set; }
        public bool? System { get; set; }
        public bool SystemOrConfiguredAudience { get; set; }
        public bool? ConfiguredAudience { get; set; }
        public bool? UsedInNavigation { get; set; }
        public Guid RelatedDataQuery { get; set; }
        public Guid RelatedDatasetView { get; set; }
        public Guid[] RelatedNavigationItems { get; set; }
        public Guid[] Ids { get; set; }
    }
}
