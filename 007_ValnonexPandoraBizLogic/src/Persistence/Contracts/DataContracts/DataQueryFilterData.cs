using System;
using Valnonex.Contracts.Common.Security;
using Valnonex.Pandora.Contracts.DataQuery;
using Valnonex.Pandora.Contracts.DataQuery.Filter;

namespace Valnonex.Pandora.Persistence.Contracts.DataContracts
{
    /// <summary>A stored data query filter with its audience.</summary>
    public class DataQueryFilterData : DataQueryFilterFull
    {
        public DataQueryFilterData()
        {
        }

        /// <summary>A copy of a filter (the audience object is shared).</summary>
        public DataQueryFilterData(DataQueryFilterData other)
        {
            Id = other.Id;
            ObjectId = other.ObjectId;
            Title = other.Title;
            TitleNeutral = other.TitleNeutral;
            Description = other.Description;
            ConsiderParentFilters = other.ConsiderParentFilters;
            QueryFilter = other.QueryFilter;
            DataQuery = other.DataQuery;
            Parent = other.Parent;
            Position = other.Position;
            QuickFilter = other.QuickFilter;
            ShowInNavigation = other.ShowInNavigation;
            Hidden = other.Hidden;
            DatasetView = other.DatasetView;
            Owner = other.Owner;
            System = other.System;
            NavigationItem = other.NavigationItem;
            Audience = other.Audience;
            CanEdit = other.CanEdit;
        }

        public Guid ObjectId { get; set; }

        public AudienceInfo Audience { get; set; } = new AudienceInfo();

        /// <summary>Whether the current user may change the filter (set by the filter service).</summary>
        public bool CanEdit { get; set; }
    }
}
