namespace Valnonex.Contracts.LicenseManagement.ServiceContracts
{
    /// <summary>
    /// The factory of the licence management data queries, handed out by DataQueryFactoryProvider to code without the container.
    /// </summary>
    public interface IDataQueryFactory
    {
    }
}
