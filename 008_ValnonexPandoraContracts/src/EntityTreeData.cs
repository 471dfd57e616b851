using Valnonex.Pandora.Contracts.DataQuery.Filter;
using System;

namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    ///  Stellt Baum-Entitäten bereit
    /// </summary>
    public class EntityTreeData
    {
        /// <summary>
        /// Die DataQuery
        /// </summary>
        public string DataQueryName { get; set; }

        /// <summary>
        /// Die EntityClass
        /// </summary>
        public string EntityClass { get; set; }

        ///<summary>
        /// Next-Level für den Treeview
        /// </summary>
        public string ParentExpression { get; set; }

        /// <summary>
        /// Filter
        /// </summary>
        public DataQueryFilterExpression FilterExpression { get; set; }

        /// <summary>
        /// Filter
        /// </summary>
        public string Filter { get; set; }

        /// <summary>
        /// RootElement
        /// </summary>
        public Guid? RootElement { get; set; }

        /// <summary>
        /// Include root
        /// </summary>
        public bool? IncludeRoot { get; set; }

        /// <summary>
        /// DisplayExpression
        /// </summary>
        public string DisplayExpression { get; set; }
    }
}
