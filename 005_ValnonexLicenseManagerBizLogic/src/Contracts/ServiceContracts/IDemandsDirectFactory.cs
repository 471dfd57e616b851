namespace Valnonex.Contracts.LicenseManagement.ServiceContracts
{
    /// <summary>
    /// The factory of the direct demand calculation, handed out by DemandsDirectFactoryProvider to code without the container.
    /// </summary>
    public interface IDemandsDirectFactory
    {
    }
}
