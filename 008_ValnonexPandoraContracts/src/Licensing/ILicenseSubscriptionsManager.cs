/*
 * Declares listing the available products as strings, plus a cache clear.
 */
namespace Valnonex.Pandora.Contracts.Licensing
{
    public interface ILicenseSubscriptionsManager
    {
        string[] GetAvailableProducts();
        void ClearCache();
    }
}
