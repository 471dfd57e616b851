namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Type names the module's records are stored under.</summary>
    public static class PandoraPersistenceConstants
    {
        public const string EmailSignatureTypeClassName = "SVMEmailSignatureType";
    }
}
