namespace Valnonex.Pandora.BizLogic.TorreBex.TypeMapping
{
    /// <summary>
    /// Represents a configuration item configuration with name and Aurora type
    /// </summary>
    public class ConfigurationItemConfig
    {
        /// <summary>
        /// Gets or sets the name of the configuration item
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the Aurora type identifier for the configuration item
        /// </summary>
        public string AuroraType { get; set; }
    }
}
