namespace Valnonex.LicenseManager.BizLogic
{
    using Valnonex.Contracts.LicenseManagement.ServiceContracts;

    /// <summary>
    /// The factory of the direct demand calculation (registered as a singleton).
    /// </summary>
    public class DemandsDirectFactory : IDemandsDirectFactory
    {
    }
}
