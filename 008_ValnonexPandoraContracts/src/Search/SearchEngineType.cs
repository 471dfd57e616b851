namespace Valnonex.Pandora.Contracts.Search
{
    /// <summary>
    /// Numbering starts at 1; GlobalDefault follows the global setting.
    /// </summary>
    public enum SearchEngineType
    {
        GlobalDefault = 1,
        Standard = 2,
        Ai = 3,
        // Members the business logic (part 007) uses.
        PSQLMeilisearch = 1000,
        SQLS = 1001,
    }
}
