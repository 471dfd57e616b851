using Valnonex.Contracts.Platform.Schema.DataContracts;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Schema
{
    /// <summary>
    /// Node for a relation attribute; expanding it shows the definition the relation points to,
    /// so expressions can follow the relation, e.g. "T(Order).Customer.Name".
    /// </summary>
    public class RelationAttributeViewModel : DynamicTreeViewItemViewModel
    {
        private readonly SchemaTreeViewFilter _filter;
        private readonly EntitySchemaCache _entityCache;

        public RelationAttributeViewModel(SchemaRelationAttribute relationAttribute, TreeViewItemViewModel parent, SchemaTreeViewFilter filter, EntitySchemaCache entityCache)
            : base(parent, relationAttribute.Target != null)
        {
            RelationAttribute = relationAttribute;
            _filter = filter;
            _entityCache = entityCache;
        }

        public SchemaRelationAttribute RelationAttribute { get; }

        public override SchemaEntryDescriptor RelatedDataDefinition => RelationAttribute.Target;

        public override string Icon => ImageSelector.RelationIcon;

        protected override void LoadChildren()
        {
            if (RelationAttribute.Target != null)
                Children.Add(new TargetDataDefinitionViewModel(RelationAttribute.Target, this, _filter, _entityCache));
        }

        protected override string GetExpressionPart(bool useDbNotation)
        {
            return RelationAttribute.Name;
        }

        protected override string GetNodeTitle()
        {
            return string.IsNullOrEmpty(RelationAttribute.DisplayName) ? RelationAttribute.Name : RelationAttribute.DisplayName;
        }

        /// <summary>
        /// The definition a relation leads to; the relation already navigates there, so the
        /// target adds nothing to the expression ("T(Order).Customer.Name").
        /// </summary>
        private sealed class TargetDataDefinitionViewModel : DataDefinitionViewModel
        {
            public TargetDataDefinitionViewModel(SchemaEntryDescriptor target, TreeViewItemViewModel parent, SchemaTreeViewFilter filter, EntitySchemaCache entityCache)
                : base(target, parent, filter, entityCache)
            {
            }

            protected override string GetExpressionPart(bool useDbNotation)
            {
                return string.Empty;
            }
        }
    }
}
