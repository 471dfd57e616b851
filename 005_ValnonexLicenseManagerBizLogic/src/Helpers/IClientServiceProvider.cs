namespace Valnonex.LicenseManager.BizLogic.Helpers
{
    /// <summary>
    /// Hands out the services of the application server.
    /// </summary>
    public interface IClientServiceProvider
    {
        T GetService<T>();
    }
}
