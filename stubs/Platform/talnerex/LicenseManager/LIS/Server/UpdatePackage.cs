// Stand-in for the application platform: the catalogue (LIS) server: a package sent in an update session.
using System.IO;

namespace talnerex.LicenseManager.LIS.Server
{
    public class UpdatePackage
    {
        public string SessionId { get; set; }
        public Stream Data { get; set; }
        public long Length { get; set; }
        public int UpdatedRows { get; set; }
    }
}
