namespace Valnonex.Pandora.Contracts.ConfigurationProject
{
    /// <summary>
    /// This interface abstracts even more creating change instances and should be used
    /// instead of <c>Valnonex.Pandora.Contracts.ConfigurationProject.ConfigurationProjectUtilsExtentionsmethod.Creator</c> mechanism
    /// </summary>
    public interface IConfigurationProjectChangeFabric
    {
        /// <summary>
        /// Creates a concrete change from an existing item.
        /// </summary>
        IConfigurationProjectChange CreateChange(IConfigurationProjectChange item);
    }
}
