// Stand-in for the application platform: the catalogue (LIS) exchange: a package of an update session.
using System.IO;

namespace talnerex.LicenseManager.LIS.Common.DataContracts
{
    public class LisUpdatePackage
    {
        public string SessionId { get; set; }
        public Stream Data { get; set; }
        public long Length { get; set; }
        public int UpdatedRows { get; set; }
    }
}
