// Stand-in for the application platform: kinds of background processes.
namespace Valnonex.Contracts.Common
{
    public enum BackgroundProcessType
    {
        Normal = 0,
        Fast = 1
    }
}
