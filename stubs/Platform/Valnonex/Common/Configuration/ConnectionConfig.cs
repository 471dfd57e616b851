// Stand-in for the application platform: a database connection's settings.
namespace Valnonex.Common.Configuration
{
    public class ConnectionConfig
    {
        public string ConnectionString { get; set; }
        public ConnectionType ConnectionType { get; set; }
    }
}
