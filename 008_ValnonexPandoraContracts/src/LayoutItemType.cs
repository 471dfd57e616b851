namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Layout item kinds; the values are stored, so never renumber them.
    /// </summary>
    public enum LayoutItemType
    {
        /// <summary>
        /// Starts at 1; the implicit values run up to LayoutGrid = 14.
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
        /// Set explicitly to 15, continuing after LayoutGrid = 14.
        /// </summary>
        EmailTemplateContainer = 15
    }
}
