namespace Valnonex.Contracts.ServiceManagement.ServiceContracts
{
    /// <summary>
    /// The module's task service as the registrator binds it (next to the legacy engine's ITaskService of the
    /// same name); no code of the module calls a member of it.
    /// </summary>
    public interface ITaskService
    {
    }
}
