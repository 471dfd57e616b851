namespace Valnonex.LicenseManager.BizLogic
{
    using Valnonex.Contracts.LicenseManagement.ServiceContracts;

    /// <summary>
    /// The licence management data queries run directly on the database (registered as a singleton).
    /// </summary>
    public class DataQueryDirectService : IDataQueryDirectService
    {
    }
}
