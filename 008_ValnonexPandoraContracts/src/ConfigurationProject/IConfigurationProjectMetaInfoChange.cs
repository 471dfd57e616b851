using System.Collections.Generic;

namespace Valnonex.Pandora.Contracts.ConfigurationProject
{
    /// <summary>
    /// Interface for Meta Info in Configuration Project
    /// </summary>
    public interface IConfigurationProjectMetaInfoChange : IConfigurationProjectChange
    {
        /// <summary>
        /// Gets the meta Info
        /// </summary>
        IDictionary<string, string> MetaInfo { get; }
    }
}
