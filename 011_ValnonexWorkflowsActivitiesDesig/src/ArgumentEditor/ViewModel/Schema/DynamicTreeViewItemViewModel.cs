using Valnonex.Contracts.Platform.Schema.DataContracts;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Schema
{
    /// <summary>
    /// Schema tree node whose expression is its parent's expression followed by its own part,
    /// joined with a dot. An expression set directly replaces the built one.
    /// </summary>
    public class DynamicTreeViewItemViewModel : TreeViewItemViewModel, IDynamicTreeViewItemViewModel
    {
        private string _expression;

        public DynamicTreeViewItemViewModel(TreeViewItemViewModel parent, bool lazyLoadChildren)
            : base(parent, lazyLoadChildren)
        {
        }

        public virtual SchemaEntryDescriptor RelatedDataDefinition => null;

        public virtual string Id => Expression;

        public string Expression
        {
            get
            {
                if (_expression != null)
                    return _expression;

                string part = GetExpressionPart(true);
                string parentExpression = (Parent as IDynamicTreeViewItemViewModel)?.Expression;
                if (string.IsNullOrEmpty(parentExpression))
                    return part;
                return string.IsNullOrEmpty(part) ? parentExpression : parentExpression + "." + part;
            }
            set
            {
                _expression = value;
                OnPropertyChanged(nameof(Expression));
            }
        }
    }

    /// <summary>
    /// Leaf node for a data definition's display expression; its expression is the display
    /// expression itself.
    /// </summary>
    public class DisplayExpressionTreeViewItem : DynamicTreeViewItemViewModel
    {
        private readonly string _displayExpression;

        public DisplayExpressionTreeViewItem(TreeViewItemViewModel parent, string displayExpression)
            : base(parent, false)
        {
            _displayExpression = displayExpression;
            Expression = displayExpression;
        }

        protected override bool IsLeafItem => true;

        protected override string GetExpressionPart(bool useDbNotation)
        {
            return _displayExpression;
        }

        protected override string GetNodeTitle()
        {
            return "DisplayString";
        }
    }
}
