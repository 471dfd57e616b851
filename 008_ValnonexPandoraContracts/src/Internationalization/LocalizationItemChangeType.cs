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
        // Members the business logic (part 007) uses; a name for a level 008 already has takes its value.
        Changed = Updated,
        New = Added,
        NotFound = NotExists,
    }
}
