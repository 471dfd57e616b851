/*
 * The widest filter shape, adding owner, system flag and navigation item to the update fields.
 */
using System;

namespace Valnonex.Pandora.Contracts.DataQuery
{
    public class DataQueryFilterFull : DataQueryFilterUpdate
    {
        public DataQueryFilterFull() { }
        
        /// <summary>
        /// When info is not a DataQueryFilterFull, the early return leaves Owner at Guid.Empty,
        /// System false and NavigationItem null.
        /// </summary>
        public DataQueryFilterFull(DataQueryFilterCreate info) : base(info)
        {
            if (!(info is DataQueryFilterFull full))
            {
                return;
            }

            this.System = full.System;
            this.Owner = full.Owner;
            this.NavigationItem = full.NavigationItem;
        }
        public Guid Owner { get; set; }
        public bool System { get; set; }
        public Guid? NavigationItem { get; set; }
    }
}
