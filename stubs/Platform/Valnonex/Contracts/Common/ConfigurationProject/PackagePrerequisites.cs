// Stand-in for the application platform: what a configuration package needs installed first.
namespace Valnonex.Contracts.Common.ConfigurationProject
{
    public class PackagePrerequisites
    {
        public string MinimalRequiredProductVersion { get; set; }
        public string MaximumRequiredProductVersion { get; set; }
        public DependentPackageInfo[] DependentPackages { get; set; }
    }
}
