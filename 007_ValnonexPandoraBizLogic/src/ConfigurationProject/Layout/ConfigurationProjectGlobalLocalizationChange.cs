/*
 * Represents a global localization change: both constructors set the artifact type, Identifier
 * uses ObjectId when it has a value and otherwise the base value, and the JSON payload is an empty
 * array.
 */
using Valnonex.Pandora.Contracts.ConfigurationProject;
using System;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.Layout
{
    public class ConfigurationProjectGlobalLocalizationChange
        : ConfigurationProjectChangeBase
    {
        /// <summary>
        /// Chains to the Guid overload with Guid.Empty, so ArtifactType is set twice to the same
        /// value.
        /// </summary>
        public ConfigurationProjectGlobalLocalizationChange() : this(Guid.Empty)
        {
            ArtifactType = ConfigurationProjectChangeArtifactType.GlobalLocalization;
        }
        
        public ConfigurationProjectGlobalLocalizationChange(Guid id): base(id)
        {
            ArtifactType = ConfigurationProjectChangeArtifactType.GlobalLocalization;
        }

        public override string Identifier => ObjectId.HasValue ? ObjectId.Value.ToString() : base.Identifier;

        public override object GetJsonData => Array.Empty<object>();
    }
}
