/*
 * Kinds of layout item. The first block runs from 1 to 15, and a second block runs from Column
 * (1000) to Text (1017).
 */
namespace Valnonex.Pandora.Contracts
{
    public enum LayoutItemType
    {
        /// <summary>
        /// No member is 0, so the enum's default value has no name.
        /// </summary>
        ControlsContainer = 1,
        RowsContainer,
        Row,
        Control,
        Card,
        Tabs,
        Grid,
        Dashboard,
        DashboardWidget,
        LandingPageRootContainer,
        ListRootContainer,
        TileRootContainer,
        LayoutGrid,
        /// <summary>
        /// Set to 15 explicitly, so 14 has no member.
        /// </summary>
        EmailTemplateContainer = 15,
        // Members the business logic (part 007) uses.
        Column = 1000,
        /// <summary>
        /// Container (1001) and ControlsContainer (1) are different values, as are LayoutGrid (13)
        /// and Grid (7).
        /// </summary>
        Container = 1001,
        Image = 1002,
        PDRLayoutContainerTypeColumn = 1003,
        PDRLayoutContainerTypeLandingPageRow = 1004,
        PDRLayoutContainerTypeLandingPageRows = 1005,
        PDRLayoutContainerTypePathContainer = 1006,
        PDRLayoutContainerTypeRow = 1007,
        PDRLayoutContainerTypeRows = 1008,
        PDRLayoutContainerTypeSupportGeneratorContainer = 1009,
        PDRLayoutContainerTypeTabs = 1010,
        PDRLayoutContainerTypeWizard = 1011,
        PDRLayoutTypeCustomControl = 1012,
        PDRLayoutTypeReporting = 1013,
        PDRLayoutTypeWidgetLink = 1014,
        Slot = 1015,
        StackPanel = 1016,
        Text = 1017,
    }
}
