/*
 * Carries the same release and version-bump flags as the export payload, without external
 * references.
 */
namespace Valnonex.Pandora.Contracts.ConfigurationProject
{
    public class ConfigurationProjectExportPackageRequest
    {
        public bool IsReleasePackage { get; set; }

        public bool ElevateMajorVersion { get; set; }
        public bool ElevateMinorVersion { get; set; }
    }
}
