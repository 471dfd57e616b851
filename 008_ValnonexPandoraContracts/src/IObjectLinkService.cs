namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Provides link to entity object
    /// </summary>
    public interface IObjectLinkService
    {
        /// <summary>
        /// Creates a link to object depends on the scenario and values in <paramref name="info"/> data
        /// </summary>
        /// <param name="info">Link data</param>
        /// <returns>Service link with open hash</returns>
        string GetObjectLink(ObjectLinkInfo info);
    }
}
