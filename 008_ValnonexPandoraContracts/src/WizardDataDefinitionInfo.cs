/*
 * Input for defining data: internal and display names, protection level, description, attribute
 * and relation schemas, and a display expression in DisplayExpressin.
 */
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Contracts
{
    public class WizardDataDefinitionInfo
    {
        public string InternalName { get; set; }

        public string DisplayName { get; set; }

        public ProtectionLevel ProtectionLevel { get; set; }

        public string Description { get; set; }

        public AttributeSchema[] Attributes { get; set; }

        public RelationSchema[] Relations { get; set; }

        public string DisplayExpressin { get; set; }
    }
}
