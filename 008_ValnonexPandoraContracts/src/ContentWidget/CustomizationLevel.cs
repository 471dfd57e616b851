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
        Partnered
    }
}
