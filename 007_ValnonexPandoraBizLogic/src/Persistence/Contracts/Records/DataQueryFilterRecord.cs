/*
 * Maps a stored data query filter onto typed properties. DataQueryFilterBase is the object's
 * single PDRDataQueryFilterClassBase row, fetched from the adapter, while Filters holds its
 * PDRDataQueryClassFilter rows, each as its own fragment bound to one row by FragmentsOf. Every
 * property reads or writes its column through the inherited Get and Set.
 */
using System;
using System.Linq;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts.Entities
{
    /// <summary>Stored object of the data layer; its fragments are the rows of its classes.</summary>
    public class DataQueryFilterRecord : PandoraRecord
    {
        /// <summary>
        /// Null when the record has no adapter; Filters is then an empty array rather than null.
        /// </summary>
        public DataQueryFilterFragment DataQueryFilterBase => Adapter?.GetFragment<DataQueryFilterFragment>();

        /// <summary>The filter conditions (rows of PDRDataQueryClassFilter).</summary>
        public DataQueryFilterConditionFragment[] Filters => FragmentsOf<DataQueryFilterConditionFragment>();
    }

    /// <summary>Row of class PDRDataQueryFilterClassBase.</summary>
    public class DataQueryFilterFragment : PandoraFragment
    {
        public DataQueryFilterFragment() : base("PDRDataQueryFilterClassBase")
        {
        }

        public string Name
        {
            get => Get<string>("Name");
            set => Set("Name", value);
        }

        public Guid Owner
        {
            get => Get<Guid>("Owner");
            set => Set("Owner", value);
        }

        public Guid DataQuery
        {
            get => Get<Guid>("DataQuery");
            set => Set("DataQuery", value);
        }

        public bool UseAsQuickFilter
        {
            get => Get<bool>("UseAsQuickFilter");
            set => Set("UseAsQuickFilter", value);
        }

        public Guid DatasetViewId
        {
            get => Get<Guid>("DatasetViewId");
            set => Set("DatasetViewId", value);
        }

        /// <summary>
        /// Nullable, unlike Owner, DataQuery and DatasetViewId: where Get falls back to default(T),
        /// this reads as null while those Guid properties read as Guid.Empty.
        /// </summary>
        public Guid? NavigationItem
        {
            get => Get<Guid?>("NavigationItem");
            set => Set("NavigationItem", value);
        }
    }

    /// <summary>Row of class PDRDataQueryClassFilter: one condition of a filter, as JSON.</summary>
    public class DataQueryFilterConditionFragment : PandoraFragment
    {
        /// <summary>
        /// FragmentsOf builds each condition with this parameterless constructor and then binds it
        /// to its row, so Id and QueryFilter read from that row. Rows deleted from the table get no
        /// fragment at all.
        /// </summary>
        public DataQueryFilterConditionFragment() : base("PDRDataQueryClassFilter")
        {
        }

        public string QueryFilter
        {
            get => Get<string>("QueryFilter");
            set => Set("QueryFilter", value);
        }
    }
}
