namespace Valnonex.Pandora.Contracts.Internationalization
{
    /// <summary>
    /// Result of applying a localization item; NotExists means there was no item to change.
    /// </summary>
    public enum LocalizationItemChangeType
    {
        Added,
        Updated,
        NotExists,
        // Members the business logic (part 007) uses.
        Changed = 1000,
        New = 1001,
        NotFound = 1002,
    }
}
