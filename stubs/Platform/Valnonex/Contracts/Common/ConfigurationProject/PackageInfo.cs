// Stand-in for the application platform: the manifest of a configuration package.
using System;

namespace Valnonex.Contracts.Common.ConfigurationProject
{
    public class PackageInfo
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string TechnicalName { get; set; }
        public string Vendor { get; set; }
        public string Description { get; set; }
        public string Version { get; set; }
        public DateTime? LastUpdatedDate { get; set; }
        public PackageSetupDirectives SetupDirectives { get; set; }
        public PackagePrerequisites Prerequisites { get; set; }
        public bool MigratedPackage { get; set; }
        public bool Sandboxed { get; set; }
    }
}
