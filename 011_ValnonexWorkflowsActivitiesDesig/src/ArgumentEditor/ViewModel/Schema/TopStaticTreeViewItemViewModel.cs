/*
 * Static tree node for a top-level schema object. It passes an empty string as the base's second
 * argument and builds its children inside its own constructor, whatever lazyLoadChildren is set
 * to.
 */
using Valnonex.Workflows.Activities.Common.Data;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Schema
{
    public class TopStaticTreeViewItemViewModel : StaticTreeViewItemViewModel
    {
        public TopStaticTreeViewItemViewModel(SchemaObjectDescriptor descriptor, string filterId,
                                              string parentExpression, string additionalFilter, TreeViewItemViewModel parent, bool lazyLoadChildren)
            : base(descriptor, "", filterId, parentExpression, additionalFilter, parent, lazyLoadChildren)
        {
            // Runs after the base constructor has set up the descriptor, filter and parent, so
            // loading can use them.
            LoadChildren();
        }
    }
}
