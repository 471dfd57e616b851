/*
 * Create fields plus the Id of the filter being updated.
 */
using System;

namespace Valnonex.Pandora.Contracts.DataQuery
{
    public class DataQueryFilterUpdate : DataQueryFilterCreate
    {

        public DataQueryFilterUpdate() { }
        /// <summary>
        /// Id is copied only when info is an update or a subclass of it; a plain create leaves Id
        /// at Guid.Empty.
        /// </summary>
        public DataQueryFilterUpdate(DataQueryFilterCreate info) : base(info)
        {
            if (info is DataQueryFilterUpdate update)
            {
                this.Id = update.Id;
            }
        }

        public Guid Id { get; set; }
    }
}
