// Stand-in for the application platform: a housekeeping job that removes objects older than a number of days.
namespace Valnonex.Contracts.Platform.Data
{
    public interface ICleanUpObsoleteObjectsEngine
    {
        void CleanUp(int expirationDays);
    }
}
