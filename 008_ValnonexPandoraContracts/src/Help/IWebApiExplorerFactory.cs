namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Picks the explorer that can describe a service: the local one, or the queue one for
    /// services that run on a worker.
    /// </summary>
    public interface IWebApiExplorerFactory
    {
        (IWebApiExplorer webApiExplorer, string implementationAssembly, bool runOnQeue) Create(
            string controllerName = null,
            string relativePath = null,
            string implementationType = null);
    }
}
