namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// List is 0, so an unset widget type reads as List.
    /// </summary>
    public enum ContentWidgetType
    {
        List = 0,
        Dialog = 1,
        Wizard = 2,
        ObjectDetails = 3,
        Base = 4,
        LandingPage = 5,
        CustomWidget = 6,
        DocumentTemplate = 7,
        Widget = 8,
        // Members the business logic (part 007) uses; Custom, Nav, Landing, New, Preview and Template are
        // another version's names of the widget kinds above (the widget cache maps them to those kinds' classes).
        Calendar = 1000,
        CardContent = 1001,
        Custom = Dialog,
        DataQuery = 1003,
        DetailView = 1004,
        DocumentSkin = 1005,
        EmailDescriptor = 1006,
        EntityDialog = 1007,
        EntityPreview = 1008,
        Grid = 1009,
        Landing = CustomWidget,
        Nav = ObjectDetails,
        New = Widget,
        Preview = ObjectDetails,
        Template = DocumentTemplate,
        Tile = 1015,
        TileCardView = 1016,
        TileView = 1017,
        UserWidget = 1018,
        WidgetContent = 1019,
        // Member the service-desk logic (part 010) uses.
        Form = 1020,
        SelfServicePortal = 1021,
    }
}
