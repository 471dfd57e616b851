/*
 * Adds a name to a single property type. Create sets the inherited Type and Name together, and
 * GetPropertyType returns that stored Type unchanged.
 */
namespace Valnonex.Pandora.Contracts.ControlDescriptors
{
    public class NamedSingleControlPropertyType : SingleControlPropertyType
    {
        public string Name { get; set; }

        public static NamedSingleControlPropertyType Create(string name, ControlPropertyType type)
        {
            return new NamedSingleControlPropertyType
            {
                Type = type,
                Name = name
            };
        }

        public override ControlPropertyType GetPropertyType()
        {
            return Type;
        }
    }
}
