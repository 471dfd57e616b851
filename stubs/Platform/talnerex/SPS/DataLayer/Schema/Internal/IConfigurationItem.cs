// Stand-in for the application platform: a configuration item (object type) of the schema.
using System;
using System.Collections.Generic;

namespace talnerex.SPS.DataLayer.Schema.Internal
{
    public interface IConfigurationItem
    {
        Guid ID { get; }
        string Name { get; }
        string CurrentCultureDisplayName { get; }
        List<ObjectClass> RelatedClasses { get; }
        string DisplayName { get; }
        ObjectClass BaseDataDefinition { get; }
        List<ObjectClass> RelatedClassesSingleMandatory { get; }
        List<ObjectClass> RelatedClassesSingleOptional { get; }
        /// <summary>The cultures the type has display names in.</summary>
        int[] CultureValueLCIDs { get; }
        string GetDisplayName(int lcid);
        /// <summary>The IDs of the classes every object of the type has.</summary>
        Guid[] GetMandatoryDataDefinitionIds();
        /// <summary>The IDs of all the type's classes.</summary>
        Guid[] GetDataDefinitionIds();
        /// <summary>How often an object of the type has the class.</summary>
        Cardinality GetCardinality(Guid classId);
        Valnonex.Persistence.Contracts.ProtectionLevel ProtectionLevel { get; }
        ObjectAttribute AutoNumberAttribute { get; }
        int AutoNumberDigits { get; }
        string AutoNumberPrefix { get; }
        IEnumerable<IConfigurationItemToDataDefinition> ObjectTypeToClass { get; }
        SchemaMetaInfoCollection MetaInfo { get; }
    }
}
