namespace Valnonex.Pandora.Contracts.ConfigurationProject
{
    /// <summary>
    /// Stored as a byte; values start at 1.
    /// </summary>
    public enum ConfigurationProjectChangeOperation : byte
    {
        Update = 1,
        Create = 2,
        Delete = 3
    }
}
