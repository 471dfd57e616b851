/*
 * Detail sub-change whose Identifier prefixes its Id with the parent's identifier and a "|". For
 * example, "Schema1|<id>". Its JSON carries enum values as ints.
 */
using Newtonsoft.Json;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject
{
    internal class ConfigurationProjectFragmentChangeDetails : ConfigurationProjectChangeDetails
    {
        public override string Identifier => (Parent != null ? Parent.Identifier + "|" : "") + Id.ToString();

        public override object GetJsonData => new
        {
            AffectedArtifactType = (int)AffectedArtifactType,
            Operation = (int)Operation,
            Data = Data,
            Id = Id
        };
    }
}
