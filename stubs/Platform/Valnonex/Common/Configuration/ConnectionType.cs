// Stand-in for the application platform: kinds of database connections.
namespace Valnonex.Common.Configuration
{
    public enum ConnectionType
    {
        SqlServer = 0,
        Sqlite = 1
    }
}
