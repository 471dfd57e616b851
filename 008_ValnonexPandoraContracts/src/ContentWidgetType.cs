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
    }
}
