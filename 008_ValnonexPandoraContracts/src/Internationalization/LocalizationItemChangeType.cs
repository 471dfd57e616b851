namespace Valnonex.Pandora.Contracts.Internationalization
{
    /// <summary>
    /// Result of applying a localization item; NotExists means there was no item to change.
    /// </summary>
    public enum LocalizationItemChangeType
    {
        Added,
        Updated,
        NotExists
    }
}
