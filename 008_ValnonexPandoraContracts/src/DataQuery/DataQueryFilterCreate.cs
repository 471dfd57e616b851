/*
 * Carries the fields for creating a saved data-query filter and is the root of a chain:
 * DataQueryFilterUpdate adds an Id, and DataQueryFilterFull adds owner and navigation data. Each
 * level's copy constructor calls its base, so copying from any level takes the shared fields and
 * then whatever extra fields the source's runtime type carries.
 */
using System;

namespace Valnonex.Pandora.Contracts.DataQuery
{
    public class DataQueryFilterCreate
    {
        public DataQueryFilterCreate() { }

        /// <summary>
        /// Used by the subclasses' copy constructors; info must not be null.
        /// </summary>
        public DataQueryFilterCreate(DataQueryFilterCreate info)
        {
            this.Title = info.Title;
            this.TitleNeutral = info.TitleNeutral;
            this.Description = info.Description;
            this.QueryFilter = info.QueryFilter;
            this.DataQuery = info.DataQuery;
            this.Position = info.Position;
            this.Parent = info.Parent;
            this.ShowInNavigation = info.ShowInNavigation;
            this.ConsiderParentFilters = info.ConsiderParentFilters;
            this.DatasetView = info.DatasetView;
            this.Hidden = info.Hidden;
        }
        public string Title { get; set; }
        public string TitleNeutral { get; set; }
        public string Description { get; set; }
        public bool ConsiderParentFilters { get; set; }
        public string QueryFilter { get; set; }
        public Guid DataQuery { get; set; }
        public Guid? Parent { get; set; }
        public int Position { get; set; }
        public int QuickFilter { get; set; }
        public bool ShowInNavigation { get; set; }
        public bool Hidden { get; set; }
        public Guid? DatasetView { get; set; }
    }
}
