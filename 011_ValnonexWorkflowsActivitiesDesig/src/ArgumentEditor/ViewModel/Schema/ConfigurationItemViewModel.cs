/*
 * Root of a schema tree for one configuration item class. The constructor falls back to a new
 * filter and entity cache when none is given, then loads its children at once. The children are
 * one DataDefinitionViewModel per composition entry, each sharing this node's filter and cache.
 * The node describes itself as a ConfigurationItem schema entry.
 */
using System.Linq;
using Valnonex.Contracts.Platform.Schema.DataContracts;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Schema
{
    /// <summary>
    /// Root node for a configuration item class; its children are the data definitions it is
    /// composed of, whose expressions continue from "T(ClassName)".
    /// </summary>
    public class ConfigurationItemViewModel : DynamicTreeViewItemViewModel
    {
        private readonly SchemaTreeViewFilter _filter;
        private readonly EntitySchemaCache _entityCache;

        public ConfigurationItemViewModel(SchemaConfigurationItem configurationItem, SchemaTreeViewFilter filter = null, EntitySchemaCache entityCache = null)
            : base(null, false)
        {
            ConfigurationItem = configurationItem;
            _filter = filter ?? new SchemaTreeViewFilter();
            _entityCache = entityCache ?? new EntitySchemaCache();
            // Children are loaded in the constructor after the filter and cache are set, because
            // LoadChildren passes both on.
            LoadChildren();
        }

        public SchemaConfigurationItem ConfigurationItem { get; }

        /// <summary>
        /// A new descriptor is built on every read from the configuration item's id, name and
        /// description.
        /// </summary>
        public override SchemaEntryDescriptor RelatedDataDefinition => new SchemaEntryDescriptor
        {
            Id = ConfigurationItem.Id,
            Name = ConfigurationItem.Name,
            Description = ConfigurationItem.Description,
            SchemaType = SchemaType.ConfigurationItem
        };

        public override string Icon => ImageSelector.ConfigurationItemIcon;

        protected override void LoadChildren()
        {
            // Entries without a related data definition are skipped. The rest are ordered by that
            // definition's Name.
            foreach (var composition in ConfigurationItem.Composition.Where(c => c.RelatedDataDefinition != null).OrderBy(c => c.RelatedDataDefinition.Name))
                Children.Add(new DataDefinitionViewModel(composition.RelatedDataDefinition, this, _filter, _entityCache));
        }

        protected override string GetExpressionPart(bool useDbNotation)
        {
            // A class named Server gives "T(Server)". The useDbNotation flag does not change the
            // result.
            return string.Format("T({0})", ConfigurationItem.Name);
        }

        protected override string GetNodeTitle()
        {
            // Only a null DisplayName falls back to Name. An empty display name is shown as it is.
            return ConfigurationItem.DisplayName ?? ConfigurationItem.Name;
        }
    }
}
