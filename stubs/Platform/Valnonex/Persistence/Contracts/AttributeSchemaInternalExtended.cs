// Stand-in for the application platform: an attribute schema read with the engine's internal details (a plain attribute here).
using talnerex.SPS.DataLayer.Schema.Internal;

namespace Valnonex.Persistence.Contracts
{
    public class AttributeSchemaInternalExtended : AttributeSchema
    {
        public AttributeSchemaInternalExtended()
        {
        }

        public AttributeSchemaInternalExtended(ObjectAttribute attribute)
        {
            Id = attribute.ID;
            Name = attribute.Name;
            InternalName = attribute.Name;
            DisplayName = attribute.CurrentCultureDisplayName;
            Title = attribute.CurrentCultureDisplayName;
            SchemaType = SchemaType.Attribute;
        }
    }
}
