/*
 * Read-side view of a saved filter: titles, ids, parent and ordering, navigation link, query id,
 * quick-filter value and an edit flag.
 */
using Valnonex.Contracts.Common;
using Valnonex.Services.Description.Contracts;
using System;

namespace Valnonex.Pandora.Contracts.DataQuery
{
    public class DataQueryFilterInfo
    {
        public string Title { get; set; }
        public string TitleNeutral { get; set; }
        public Guid Id { get; set; }
        public Guid ObjectId { get; set; }
        public Guid? Parent { get; set; }
        public int Position { get; set; }
        public Guid? NavigationItem { get; set; }
        public Guid DataQuery { get; set; }
        /// <summary>
        /// The attributes attach schema metadata to QuickFilter: a dynamic-value relation named
        /// PDRQuickFilterTypePickup and a required mark.
        /// </summary>
        [SchemaRelation(Name = "PDRQuickFilterTypePickup", Type = SchemaRelationType.DynamicValue)]
        [Required]
        public int QuickFilter { get; set; }
        public bool CanEdit { get; set; }
    }
}
