namespace Valnonex.Pandora.Contracts.ConfigurationProject
{
    /// <summary>
    /// What kind of artifact changed(CI, #, Layout etc)
    /// </summary>
    public enum ConfigurationProjectChangeArtifactType
    {
        /// <summary>
        /// Starts at 1, so MetaInfo is 7.
        /// </summary>
        ConfigurationItem = 1,
        DataDefinition,
        Object,
        Layout,
        GlobalString,
        Workflow,
        MetaInfo
    }
}
