/*
 * Wraps one project change with the state used while ordering it: the dependency graph links, a
 * placed flag, the computed new order and the collected ordering errors. An item counts as
 * exported when its change has a non-empty SchemaScriptName.
 */
using System.Collections.Generic;
using System.Linq;
using Valnonex.Pandora.Contracts.ConfigurationProject;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.Validation
{
    class ChangeSortItem
    {
        /// <summary>
        /// A parent creates an object this change depends on and is meant to come earlier; Children
        /// holds the reverse links.
        /// </summary>
        public HashSet<ChangeSortItem> Parents { get; } = new HashSet<ChangeSortItem>();

        public HashSet<ChangeSortItem> Children { get; } = new HashSet<ChangeSortItem>();

        public List<string> OrderingErrors { get; } = new List<string>();

        public ChangeSortItem(IConfigurationProjectChange change)
            => Change = change;

        public IConfigurationProjectChange Change { get; }

        public int? NewOrder { get; set; }

        public bool IsAdded { get; set; }

        /// <summary>
        /// Depth-first check of whether item is reachable through Children. For A -&gt; B -&gt; C,
        /// A.HasChild(C) records [C, B, A]: the target first, then each node back up to this one.
        /// </summary>
        public bool HasChild(ChangeSortItem item, List<ChangeSortItem> cycleSequence)
        {
            if (Children.Any(c => c == item))
            {
                cycleSequence?.Add(item);
                cycleSequence?.Add(this);
                return true;
            }
            // The sequence is filled as the recursion unwinds; a null list skips recording it
            // at every level.
            if (Children.Any(c => c.HasChild(item, cycleSequence)))
            {
                cycleSequence?.Add(this);
                return true;
            }
            return false;
        }

        public bool IsExported => !string.IsNullOrEmpty(Change.SchemaScriptName);

        public override string ToString()
        {
            return $"{Change.SchemaName}, Operation {(ConfigurationProjectChangeOperation)Change.Operation}, Exported {IsExported}, Build {Change.SchemaScriptBuild}, NewOrder {NewOrder}";
        }
    }
}
