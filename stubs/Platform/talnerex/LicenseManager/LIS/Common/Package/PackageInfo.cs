// Stand-in for the application platform: the catalogue (LIS) exchange: a generated package file.
namespace talnerex.LicenseManager.LIS.Common.Package
{
    public class PackageInfo
    {
        public string FilePath { get; set; }
        public bool IsEmpty { get; set; }
    }
}
