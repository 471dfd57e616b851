namespace Valnonex.Pandora.Contracts.Action
{
    /// <summary>
    /// Is showing zone for ContentWidgetAction
    /// </summary>
    public enum ActionUIZone
    {
        /// <summary>
        /// SidePanel is 0 and also the default value.
        /// </summary>
        SidePanel = 0,
        EditDialog,
        ApplicationToolbar,
        FloatingActionButton,
    }
}
