namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// No member is 0, so an unset DirectoryType names no directory.
    /// </summary>
    public enum DirectoryType
    {
        Azure = 1,
        Ad = 2,
        Internal = 3,
        Mws = 4,
        // Members the business logic (part 007) uses.
        AzureActiveDirectory = Azure,
        Ldap = Ad,
    }
}
