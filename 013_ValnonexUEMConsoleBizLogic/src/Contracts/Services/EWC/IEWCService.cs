namespace Valnonex.UEMConsole.Contracts.Services.EWC
{
    /// <summary>
    /// Links into the distribution server's web console.
    /// </summary>
    public interface IEWCService
    {
        string GetDeviceLogPath(string deviceObjId);
    }
}
