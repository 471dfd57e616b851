/*
 * Describes a stored data query: where it runs (service, operation, schema class, subcollection or
 * SQL), its primary filter and priority, and its columns. The copy constructor clones a query and
 * turns each of its columns into a DataQueryReferenceColumn.
 */
using System;
using System.Linq;

namespace Valnonex.Pandora.Contracts.DataQuery
{
    public class DataQueryInfo
    {
        public DataQueryInfo()
        { }

        /// <summary>
        /// Copies dq's fields and builds a new column array, so the copy's array and column objects
        /// are separate from dq's. Both dq and dq.Columns must not be null, because Select on a
        /// null array throws ArgumentNullException.
        /// </summary>
        public DataQueryInfo(DataQueryInfo dq)
        {
            this.Id = dq.Id;
            this.Name = dq.Name;
            this.SchemaClassName = dq.SchemaClassName;
            this.Service = dq.Service;
            this.ServiceInfo = dq.ServiceInfo;
            this.Operation = dq.Operation;
            this.SubCollection = dq.SubCollection;
            this.ServiceInfo = dq.ServiceInfo;
            this.IsDefault = dq.IsDefault;
            this.Tag = dq.Tag;
            this.SqlQuery = dq.SqlQuery;
            this.Priority = dq.Priority;
            this.PrimaryFilter = dq.PrimaryFilter;
            // Turns each column, plain or reference, into a DataQueryReferenceColumn. ReferenceTo
            // and ReferenceFilter are kept only when the source column already was a reference
            // column.
            this.Columns = dq.Columns.Select(clm => new DataQueryReferenceColumn(clm)).ToArray();
        }

        public Guid Id { get; set; }

        public string Name { get; set; }

        public string SchemaClassName { get; set; }

        public Guid Service { get; set; }

        public Guid Operation { get; set; }

        public string SubCollection { get; set; }

        public ServiceInfoEx ServiceInfo { get; set; }

        public bool IsDefault { get; set; }

        public int Priority { get; set; }

        public string PrimaryFilter { get; set; }

        public DataQueryColumn[] Columns { get; set; }

        public Guid Tag { get; set; }

        public string SqlQuery { get; set; }
    }
}
