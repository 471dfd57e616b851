/*
 * Decides whether a property change refers to a one-to-many relation.
 */
using System.Linq;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Persistence.Contracts;
using talnerex.SPS.DataLayer.Schema;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.DataChanges.Exporter
{
    internal static class ConfigurationProjectChangeDetailsExtensions
    {
        public static bool GetMultiRelations(this ConfigurationProjectChangeDetails change, ISchemaService schemaService, string typeName)
        {
            // Changes of any other artifact type return false.
            if (change.AffectedArtifactType == ConfigurationProjectChangeAffectedArtifactType.Property)
            {
                // Any listed data item counts as a relation change, and no schema lookup is made.
                if (change.DataItems?.Any() == true)
                    return true;
                // Data is read as "Container.Attribute", so "Order.Lines" looks up definition
                // "Order" and attribute "Lines". A value without a dot returns false.
                var relation = change.Data?.Split('.');
                if (relation?.Length > 1)
                {
                    var dataDefinition = schemaService.GetDataDefinitionByName(relation[0]);
                    var attribute = dataDefinition.AttributeTable[relation[1]];

                    // This is true only for a OneToMany relation. A missing attribute or relation
                    // gives false.
                    return attribute?.ImplementedRelation?.RelationClass == ObjectRelationType.OneToMany;
                }
            }

            return false;
        }
    }
}
