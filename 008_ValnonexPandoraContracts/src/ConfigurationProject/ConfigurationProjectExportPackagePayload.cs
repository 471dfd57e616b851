/*
 * Export options with release and version-bump flags, plus external references.
 */
using Valnonex.Pandora.Contracts.Export;

namespace Valnonex.Pandora.Contracts.ConfigurationProject
{
    public class ConfigurationProjectExportPackagePayload
    {
        public bool IsReleasePackage { get; set; }

        public bool ElevateMajorVersion { get; set; }
        public bool ElevateMinorVersion { get; set; }

        public ExternalReference[] ExternalReferences { get; set; }

        /// <summary>
        /// ExternalReferences starts as an empty array, so it is not null unless it is later set to
        /// null.
        /// </summary>
        public ConfigurationProjectExportPackagePayload()
        {
            ExternalReferences = new ExternalReference[0];
        }
    }
}
