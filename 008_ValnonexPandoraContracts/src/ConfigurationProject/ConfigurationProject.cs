/*
 * Holds one configuration project: its identity, version numbers, texts, deployment flags, install
 * and uninstall scripts, and arrays of assemblies, behaviors, files and dependent packages. Each
 * kind of array entry is described by a small class below. Only ObjectId, RecordItem and the
 * Changes list are fixed at construction, and everything else is set afterwards. Versions are kept
 * as nullable major and minor parts and are turned into System.Version each time they are read.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.Pandora.Contracts.ConfigurationProject
{
    public class ConfigurationProject
    {
        public object RecordItem { get; }
        public Guid ObjectId { get; }

        /// <summary>
        /// Changes starts as an empty list, and the property has no setter, so callers add to this
        /// same list rather than replacing it.
        /// </summary>
        public ConfigurationProject(Guid objectId, object recordItem)
        {
            ObjectId = objectId;
            Changes = new List<IConfigurationProjectChange>();
            RecordItem = recordItem;
        }

        /// <summary>
        /// A missing part falls back to 1 for major and 0 for minor, so Major null and Minor 5
        /// gives 1.5. A negative part makes the Version constructor throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public Version CurrentVersion => new Version(MajorCurrentVersion ?? 1, MinorCurrentVersion ?? 0);

        /// <summary>
        /// Uses the same defaults as CurrentVersion, and a new Version is built on every read.
        /// </summary>
        public Version ReleaseVersion => new Version(MajorReleaseVersion ?? 1, MinorReleaseVersion ?? 0);

        public int? MajorCurrentVersion { get; set; }
        public int? MajorReleaseVersion { get; set; }

        public int? MinorCurrentVersion { get; set; }
        public int? MinorReleaseVersion { get; set; }

        public List<IConfigurationProjectChange> Changes { get; }
        public string Name { get; set; }
        public string TechnicalName { get; set; }
        public string Description { get; set; }
        public DateTime? CreatedDate { get; set; }
        public DateTime LastUpdate { get; set; }
        public bool MaintenanceMode { get; set; }
        public bool RecycleWebApplication { get; set; }
        public bool RestartM42WindowsServices { get; set; }
        public string InstallationSQLScript { get; set; }
        public string InstallationPSScript { get; set; }
        public string UninstallationSQLScript { get; set; }
        public string UninstallationPSScript { get; set; }

        public ConfigurationProjectAssembly[] Assemblies { get; set; }
        public ConfigurationProjectBehavior[] Behaviors { get; set; }
        public ConfigurationProjectFile[] Files { get; set; }
        public string MinimalRequiredProductVersion { get; set; }
        public string MaximumRequiredProductVersion { get; set; }
        public ConfigurationProjectPackage[] DependentPackages { get; set; }
        public string UUXWorkspaces { get; set; }
    }

    /// <summary>
    /// Names an assembly file and holds one flag for each deployment target it goes to.
    /// </summary>
    public class ConfigurationProjectAssembly
    {
        public string AssemblyFileName { get; set; }
        public bool DeployToBin { get; set; }
        public bool DeployToSvcBin { get; set; }
        public bool DeployToServiceRepository { get; set; }
        public bool DeployToSandbox { get; set; }
    }

    public class ConfigurationProjectBehavior
    {
        public string TypeName { get; set; }
        public string AssemblyName { get; set; }
        public string FullName { get; set; }
        public bool OnAdded { get; set; }
        public bool OnAdding { get; set; }
        public bool OnModified { get; set; }
        public bool OnModifying { get; set; }
        public bool OnDeleted { get; set; }
        public bool OnDeleting { get; set; }
    }

    public class ConfigurationProjectFile
    {
        public int FileFolder { get; set; }
        public string FilePath { get; set; }
    }

    public class ConfigurationProjectPackage
    {
        public string MinimalRequiredVersion { get; set; }
        public Guid PackageId { get; set; }
        public string PackageName { get; set; }
        public string Vendor { get; set; }
    }
}
