namespace Valnonex.Pandora.Contracts.Help
{
    /// <summary>
    /// Where a help entry's service description comes from.
    /// </summary>
    public enum ServiceSourceType
    {
        Default = 0,
        OpenApi,
        // Members the business logic (part 007) uses.
        CloudSynchronization = 1000,
    }
}
