using Valnonex.Resources;


namespace Valnonex.Pandora.BizLogic.BackgroundProcessLocalization
{
    /// <remarks>
    /// Class to avoide access or memorizing GlobalResourceManager's static reference.
    /// </remarks>
    public sealed class GrmBasedGlobalResourceManager : IGlobalResourceManager
    {
        /// <inheritdoc />
        public string GetGlobalResourceString(string assemblyName, string key)
        {
            // Missing resources come back as null, never as an exception, so callers can fall back
            // to the key.
            return GRM.GetGlobalResourceString(assemblyName, key, ResourceRetrievingOption.NullIfNotFound);
        }
    }
}
