namespace Valnonex.LicenseManager.BizLogic
{
    using Valnonex.Contracts.LicenseManagement.ServiceContracts;

    /// <summary>
    /// The factory of the licence management data queries (registered as a singleton).
    /// </summary>
    public class DataQueryFactory : IDataQueryFactory
    {
    }
}
