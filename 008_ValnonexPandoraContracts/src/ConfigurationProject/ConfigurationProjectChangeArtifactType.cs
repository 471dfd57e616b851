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
        MetaInfo,
        // Members the business logic (part 007) uses.
        BASE_CLASS_FRAGMENT = 1000,
        CiMetaInfo = 1001,
        Culture = 1002,
        DetailLayout = 1003,
        GlobalLocalization = 1004,
        LayoutWidget = 1005,
        LayoutWidgetStatic = 1006,
        ListLayout = 1007,
        System = 1008,
        Translations = 1009,
        XmlConfig = 1010,
    }
}
