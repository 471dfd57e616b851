/*
 * Builds a schema tree node for one data definition. Its children are an optional display
 * expression node, the supported attributes, the relation attributes and the related data
 * definitions, and a shared SchemaTreeViewFilter shows or hides each group. Definitions are
 * fetched by id through SchemaMetadataClient. The EntitySchemaCache handed to each child lets
 * nodes in the same subtree reuse a definition that was already fetched. Nodes built from a
 * descriptor load through LoadChildren, while the constructor that takes a full definition loads
 * at once. GetExpressionPart returns the node's piece of an expression, such as T(Name) plus a
 * suffix chosen by the filter's target object type.
 */
using Valnonex.Contracts.Platform.Schema.DataContracts;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common;
using Valnonex.Workflows.Activities.Design.Services;

using System.Collections.Generic;
using System.Linq;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Schema
{
    public class DataDefinitionViewModel : DynamicTreeViewItemViewModel
    {
        /// <summary>
        /// Supplies the id used as cache key and node Id, and the name used for the title,
        /// selection matching and the expression.
        /// </summary>
        SchemaEntryDescriptor _relatedDataDefinition;

        private readonly SchemaTreeViewFilter _filter;
        private SchemaDataDefinition _dataDefinition;

        /// <summary>
        /// Passed to every relation and related-definition child, so one fetched definition serves
        /// the whole subtree.
        /// </summary>
        private EntitySchemaCache _entityCache;

        /// <summary>
        /// Constructor for child nodes. It does not call Load; children are built when the base
        /// calls LoadChildren.
        /// </summary>
        public DataDefinitionViewModel(SchemaEntryDescriptor relatedDataDefinition, TreeViewItemViewModel parent, SchemaTreeViewFilter filter, EntitySchemaCache entityCache = null)
            : base(parent, true)
        {
            _relatedDataDefinition = relatedDataDefinition;

            // Without a supplied cache, this node starts a new empty cache that only it and its
            // descendants share.
            _entityCache = entityCache ?? new EntitySchemaCache();

            _filter = filter ?? new SchemaTreeViewFilter();

            SetSelectionMode();
        }

        public DataDefinitionViewModel(SchemaEntryDescriptor relatedDataDefinition, TreeViewItemViewModel parent, EntitySchemaCache entityCache = null)
            : this(relatedDataDefinition, parent, null, entityCache)
        {
        }

        /// <summary>
        /// Constructor for a root node built from a definition that is already fetched. The
        /// descriptor is created from that definition so Id, title and expression behave as they do
        /// for child nodes, and children are loaded immediately.
        /// </summary>
        public DataDefinitionViewModel(SchemaDataDefinition dataDefinition, SchemaTreeViewFilter filter, EntitySchemaCache entityCache = null)
            : base(null, false)
        {
            _entityCache = entityCache ?? new EntitySchemaCache();

            _dataDefinition = dataDefinition;

            _relatedDataDefinition = new SchemaEntryDescriptor()
            {
                Id = dataDefinition.Id, Description = dataDefinition.Description, Name = dataDefinition.Name, SchemaType = SchemaType.DataDefinition
            };

            _filter = filter ?? new SchemaTreeViewFilter();

            SetSelectionMode();

            Load();
        }


        public override SchemaEntryDescriptor RelatedDataDefinition
        {
            get { return _relatedDataDefinition; }
        }

        internal SchemaTreeViewFilter Filter
        {
            get { return _filter; }
        }

        private void SetSelectionMode()
        {
            // With an empty target list, the selection mode stays at the base default. Otherwise
            // the node is selectable only when its name matches a target, ignoring case. For
            // example, targets {"Person"} make a node named "person" selectable and "Company" not.
            if (_filter.TargetSchemaDataDefinitions.Count > 0)
            {
                bool disable = false;

                foreach (var dd in _filter.TargetSchemaDataDefinitions)
                {
                    disable = dd.Equals(_relatedDataDefinition.Name, System.StringComparison.InvariantCultureIgnoreCase);

                    if (disable)
                    {
                        break;
                    }
                }

                IsSelectionEnabled = disable;
            }
        }

        private void Load()
        {
            // A cached entry with the same id takes precedence, even over a definition passed to
            // the root constructor.
            if (_entityCache.DataDefinitionCollection.ContainsKey(RelatedDataDefinition.Id.ToString()))
            {
                _dataDefinition = _entityCache.DataDefinitionCollection[RelatedDataDefinition.Id.ToString()];
            }

            if (_dataDefinition == null)
            {
                // If the fetch is not valid, the node gets no children and nothing is cached.
                var dataDefinitionResult = SchemaMetadataClient.GetDataDefinitionById(RelatedDataDefinition.Id.ToString());

                if (!dataDefinitionResult.IsValid)
                {
                    return;
                }

                _dataDefinition = dataDefinitionResult.Result;

                _entityCache.DataDefinitionCollection[RelatedDataDefinition.Id.ToString()] = _dataDefinition;
            }

            var schemaDataDefinition = _dataDefinition;

            // Runs before the other groups are added, so an ID node, if one is added, comes first
            // among the children.
            this.TryAddIdNode();

            if (_filter.HideAttributes.Equals(false))
            {
                if (!_filter.HideDisplayExpression && !string.IsNullOrEmpty(schemaDataDefinition.DisplayExpression))
                {
                    Children.Add(new DisplayExpressionTreeViewItem(this, schemaDataDefinition.DisplayExpression));
                }

                // Attributes of unsupported types and of type Id are left out, and the rest are
                // sorted by name. Id attributes appear only through TryAddIdNode.
                Children.AddRange(schemaDataDefinition.Attributes
                                                      .Where(schemaAttribute => DataTypeManager.Instance.CheckSupportedAttributeType(schemaAttribute.Datatype) &&
                                                                                schemaAttribute.Datatype != AttributeType.Id)
                                                      .OrderBy(schemaAttribute => schemaAttribute.Name)
                                                      .Select(schemaAttribute => new AttributeViewModel(schemaAttribute, this)));
            }

            if (_filter.HideRelatons.Equals(false))
            {
                // Relation attributes whose names start with "UsedInType" are skipped; the check
                // is case-sensitive.
                Children.AddRange(schemaDataDefinition.RelationAttributes
                                                      .Where(attribute => !attribute.Name.StartsWith("UsedInType"))
                                                      .OrderBy(relationAttribute => relationAttribute.Name)
                                                      .Select(attribute => new RelationAttributeViewModel(attribute, this, _filter, _entityCache)));
            }

            if (_filter.ShowRelatedDataDefinitions.Equals(true))
            {
                // Skipping the definition's own id stops a node from listing itself as its own
                // child.
                Children.AddRange(schemaDataDefinition.RelatedDataDefinitions
                                                      .Where(relatedDataDefinition => !relatedDataDefinition.Id.Equals(schemaDataDefinition.Id))
                                                      .OrderBy(relatedDataDefinition => relatedDataDefinition.Name)
                                                      .Select(relatedDataDefinition => new DataDefinitionViewModel(relatedDataDefinition, this, _filter, _entityCache)));
            }
        }

        private void TryAddIdNode()
        {
            // An ID node is added only to a root node whose attributes are hidden. It also needs a
            // target object type to be set and this definition's name to be in the target list.
            // This list check is case-sensitive, unlike the match in SetSelectionMode.
            if (Parent != null || _filter.HideAttributes.Equals(false))
                return;

            if (_filter.TargetObjectType == null || !_filter.TargetSchemaDataDefinitions.Contains(_dataDefinition.Name))
                return;

            SchemaAttribute attributeToAdd = null;

            // Object targets use the "ID" attribute and Lookup targets use "Expression-ObjectID".
            // Any other type, or a definition without that attribute, adds nothing.
            if (_filter.TargetObjectType.Value == SchemaObjectType.Object)
            {
                attributeToAdd = _dataDefinition.Attributes.FirstOrDefault(a => a.Name == "ID");
            }
            else if (_filter.TargetObjectType.Value == SchemaObjectType.Lookup)
            {
                attributeToAdd = _dataDefinition.Attributes.FirstOrDefault(a => a.Name == "Expression-ObjectID");
            }

            if (attributeToAdd != null)
            {
                Children.Add(new AttributeViewModel(attributeToAdd, this));
            }
        }

        protected override void LoadChildren()
        {
            Load();
        }

        public override string Id
        {
            get { return RelatedDataDefinition.Id.ToString(); }
        }

        public override string Icon
        {
            get { return ImageSelector.DataDefinitionIcon; }
        }

        protected override string GetNodeTitle()
        {
            return RelatedDataDefinition.Name;
        }

        protected override string GetExpressionPart(bool useDbNotation)
        {
            if (RelatedDataDefinition == null)
                return string.Empty;

            string baseCommand;
            // Uses T({0}) unless the parent is a configuration item node whose ConfigurationItem
            // is set; in that case only the bare name is used.
            if (!(Parent is ConfigurationItemViewModel parentNode))
            {
                baseCommand = "T({0})";
            }
            else
            {
                baseCommand = parentNode.ConfigurationItem != null ? "{0}" : "T({0})";
            }

            // Example: a definition named "Person" without such a parent gives "T(Person).ID" for
            // Object and "T(Person).[Expression-ObjectID]" for Lookup. Other types add no suffix.
            if (_filter.TargetObjectType != null)
            {
                switch (_filter.TargetObjectType)
                {
                    case SchemaObjectType.Lookup:
                        baseCommand = baseCommand + ".[Expression-ObjectID]";
                        break;
                    case SchemaObjectType.Object:
                        baseCommand = baseCommand + ".ID";
                        break;
                }
            }

            return string.Format(baseCommand, RelatedDataDefinition.Name);
        }
    }
}
