namespace Valnonex.Contracts.ServiceManagement.ServiceContracts
{
    /// <summary>
    /// The module's change service as the registrator binds it (next to the legacy engine's IChangeService of the
    /// same name, which the change request behaviour calls); no code of the module calls a member of it.
    /// </summary>
    public interface IChangeService
    {
    }
}
