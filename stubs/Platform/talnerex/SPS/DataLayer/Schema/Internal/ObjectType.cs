// Stand-in for the application platform: a schema object type (a set of classes).
using System;
using System.Collections.Generic;
using System.Linq;

namespace talnerex.SPS.DataLayer.Schema.Internal
{
    /// <summary>An object type of the schema (row of SchemaObjectType; its objects in the table of the same name).</summary>
    public class ObjectType : BasicSchemaPublicClass, IConfigurationItem, ISchemaItem
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        /// <summary>The main class of the type (SchemaObjectType.BaseClass).</summary>
        public ObjectClass BaseDataDefinition { get; set; }
        /// <summary>The classes the type is made of (SchemaObjectTypeClass).</summary>
        public List<ObjectClass> RelatedClasses { get; } = new List<ObjectClass>();
        /// <summary>Meta information (SchemaMetaInfo rows with Target 'Type').</summary>
        public SchemaMetaInfoCollection MetaInfo { get; } = new SchemaMetaInfoCollection();

        public string CustomDisplayName { get; set; }

        /// <summary>The display name in the current culture (the stand-in keeps one display name).</summary>
        public string CurrentCultureDisplayName => DisplayName ?? Name;
        /// <summary>The same as <see cref="BaseDataDefinition"/>.</summary>
        public ObjectClass SchemaObjectClass => BaseDataDefinition;
        /// <summary>The attribute holding the type's running number (meta information AutoNumberAttribute of the main class), or null.</summary>
        public ObjectAttribute AutoNumberAttribute
            => BaseDataDefinition != null && MetaInfo.TryGetValue("AutoNumberAttribute", out string name) && name != null && BaseDataDefinition.AttributeTable.TryGetValue(name, out ObjectAttribute a) ? a : null;
        /// <summary>Classes the type has exactly once (the main class and the other single classes).</summary>
        public List<ObjectClass> RelatedClassesSingleMandatory => RelatedClasses.Where(c => c == BaseDataDefinition).ToList();
        public List<ObjectClass> RelatedClassesSingleOptional => RelatedClasses.Where(c => c != BaseDataDefinition && !c.IsUsedMultipleInAnyType).ToList();
        public List<ObjectClass> RelatedClassesMultiMandatory => new List<ObjectClass>();
        public List<ObjectClass> RelatedClassesMultiOptional => RelatedClasses.Where(c => c != BaseDataDefinition && c.IsUsedMultipleInAnyType).ToList();

        /// <summary>Meta information ProtectionLevel (a number; none: not protected).</summary>
        public Valnonex.Persistence.Contracts.ProtectionLevel ProtectionLevel =>
            MetaInfo.TryGetValue("ProtectionLevel", out string level) && int.TryParse(level, out int l) ? (Valnonex.Persistence.Contracts.ProtectionLevel)l : Valnonex.Persistence.Contracts.ProtectionLevel.None;
        /// <summary>Meta information AutoNumberDigits (0 when none).</summary>
        public int AutoNumberDigits => MetaInfo.TryGetValue("AutoNumberDigits", out string v) && int.TryParse(v, out int d) ? d : 0;
        /// <summary>Meta information AutoNumberPrefix.</summary>
        public string AutoNumberPrefix => MetaInfo.TryGetValue("AutoNumberPrefix", out string v) ? v : null;
        /// <summary>Meta information Description.</summary>
        public string CurrentCultureDescription => MetaInfo.TryGetValue("Description", out string v) ? v : null;
        /// <summary>The current UI culture only (display names are not stored per culture here).</summary>
        public int[] CultureValueLCIDs => new[] { System.Globalization.CultureInfo.CurrentUICulture.LCID };
        public string GetDisplayName(int lcid) => CurrentCultureDisplayName;
        public Guid[] GetMandatoryDataDefinitionIds() => RelatedClassesSingleMandatory.Select(c => c.ID).ToArray();
        public Guid[] GetDataDefinitionIds() => RelatedClasses.Select(c => c.ID).ToArray();
        /// <summary>The main class once, a class used several times any number of times, any other class at most once.</summary>
        public Cardinality GetCardinality(Guid classId)
        {
            ObjectClass c = RelatedClasses.FirstOrDefault(r => r.ID == classId);
            if (c == null) throw new ArgumentException("The type " + Name + " has no class " + classId, nameof(classId));
            return c == BaseDataDefinition ? Cardinality.One : c.IsUsedMultipleInAnyType ? Cardinality.ZeroOrMany : Cardinality.ZeroOrOne;
        }
        /// <summary>The type's links to its classes.</summary>
        public IEnumerable<IConfigurationItemToDataDefinition> ObjectTypeToClass => RelatedClasses.Select(c => new ObjectTypeToClass(this, c)).ToList();

        public override string ToString() => Name;
    }
}
