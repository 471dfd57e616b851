using Valnonex.Contracts.Platform.Schema.DataContracts;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Schema
{
    /// <summary>
    /// Leaf node for one attribute of a data definition; names with a dash are bracketed in the
    /// expression, e.g. "[Expression-ObjectID]".
    /// </summary>
    public class AttributeViewModel : DynamicTreeViewItemViewModel
    {
        public AttributeViewModel(SchemaAttribute attribute, TreeViewItemViewModel parent)
            : base(parent, false)
        {
            Attribute = attribute;
        }

        public SchemaAttribute Attribute { get; }

        public override string Icon => ImageSelector.GetIcon(Attribute.Datatype);

        protected override bool IsLeafItem => true;

        protected override string GetExpressionPart(bool useDbNotation)
        {
            var name = Attribute.Name ?? string.Empty;
            return name.Contains("-") ? "[" + name + "]" : name;
        }

        protected override string GetNodeTitle()
        {
            return string.IsNullOrEmpty(Attribute.DisplayName) ? Attribute.Name : Attribute.DisplayName;
        }
    }
}
