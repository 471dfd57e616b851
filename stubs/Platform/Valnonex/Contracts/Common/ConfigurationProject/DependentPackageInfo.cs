// Stand-in for the application platform: a package another configuration package depends on.
using System;

namespace Valnonex.Contracts.Common.ConfigurationProject
{
    public class DependentPackageInfo
    {
        public Guid Id { get; set; }
        public string PackageName { get; set; }
        public string Vendor { get; set; }
        public string MinimalRequiredVersion { get; set; }
    }
}
