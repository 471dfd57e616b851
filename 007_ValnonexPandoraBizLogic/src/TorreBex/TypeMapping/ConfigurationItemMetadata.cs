namespace Valnonex.Pandora.BizLogic.TorreBex.TypeMapping
{
    /// <summary>
    /// Represents the metadata for a configuration item, containing the type and version of the item
	/// </summary>
    public class ConfigurationItemMetadata
    {
        /// <summary>
        /// Gets or sets the type of the configuration item
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the version of the configuration item
        /// </summary>
        public string Version { get; set; }
    }
}
