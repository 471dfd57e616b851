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
        // Members the business logic (part 007) uses; a name for a level 008 already has takes its value.
        Default = 1000,
        None = 1001,
        // Overlayway and Partner are another version's names of the published (company-wide) and the
        // owner's unpublished (personal) layers, as the customization helper applies them.
        Overlayway = Customized,
        Partner = Personalized,
        TemplateOnly = 1004,
    }
}
