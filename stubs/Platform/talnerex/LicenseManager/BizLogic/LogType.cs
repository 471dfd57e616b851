// Stand-in for the application platform: the legacy licence-management engine: log levels.
namespace talnerex.LicenseManager.BizLogic
{
    public enum LogType
    {
        Debug,
        Info,
        Warning,
        Error,
    }
}
