namespace Valnonex.Contracts.LicenseManagement.ServiceContracts
{
    /// <summary>
    /// The licence management data queries run directly on the database.
    /// </summary>
    public interface IDataQueryDirectService
    {
    }
}
