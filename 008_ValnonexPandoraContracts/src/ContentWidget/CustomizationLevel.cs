namespace Valnonex.Pandora.Contracts.ContentWidget
{
    /// <summary>
    /// How far a widget or dashboard has been changed from the delivered version.
    /// </summary>
    public enum CustomizationLevel
    {
        Original,
        Customized,
        Personalized,
        Partnered,
        // Members the business logic (part 007) uses.
        Default = 1000,
        None = 1001,
        Overlayway = 1002,
        Partner = 1003,
        TemplateOnly = 1004,
    }
}
