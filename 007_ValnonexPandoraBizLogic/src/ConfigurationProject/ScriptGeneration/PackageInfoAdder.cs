/*
 * Writes a package's manifest and its optional setup scripts into an archive. AddFiles first
 * builds the manifest from the project, resolving each dependent package through a database
 * lookup. It then adds one file under the scripts directory for each non-blank installation or
 * uninstallation script and records that file name in the setup directives. Last, it serializes
 * the manifest as indented JSON into package.json, so the directives are complete before the
 * manifest is written.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Valnonex.Common;
using Valnonex.Contracts.Common.ConfigurationProject;
using Valnonex.Contracts.Platform.Licensing;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Persistence.Contracts;
using Newtonsoft.Json;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration
{
    using ConfigurationProject = Valnonex.Pandora.Contracts.ConfigurationProject.ConfigurationProject;

    public class PackageInfoAdder : IPackageFileAdder
    {
        private const string PostInstallationSqlScriptFileName = "postInstall.sql";
        private const string PostInstallationPsScriptFileName = "postInstall.ps1";
        private const string PostUninstallationSqlScriptFileName = "postUninstall.sql";
        private const string PostUninstallationPsScriptFileName = "postUninstall.ps1";
        private const string ScriptsDirectory = "scripts";
        private const string PackageJsonFileName = "package.json";
        private const string ConfigurationPackageClassBase = "PDRConfigurationPackageClassBase";

        private readonly IDbProvider _dbProvider;
        /// <summary>
        /// Stays null when the license provider has no default certificate; the serializer then
        /// leaves Vendor out of package.json because null values are ignored.
        /// </summary>
        private string _vendorName;
        
        public PackageInfoAdder(ILicenseProvider licenseProvider, IDbProvider dbProvider)
        {
            SetVendorName(licenseProvider);
            _dbProvider = dbProvider;
        }

        private void SetVendorName(ILicenseProvider licenseProvider)
        {
            if (licenseProvider.DefaultProductCertificate != null)
            {
                _vendorName = licenseProvider.DefaultProductCertificate.CustomerName;
            }
        }

        public void AddFiles(ConfigurationProject project, IArchiveCreator archiveCreator)
        {
            // Built before any file is added, and ToArray forces the dependency lookups here, so a
            // missing dependent package throws before this call adds anything to the archive.
            var packageInfo = GenerateNewPackageInfo(project);

            if (!string.IsNullOrWhiteSpace(project.InstallationSQLScript))
            {
                // The directive holds only the bare file name, while the archive entry sits under
                // the scripts directory.
                packageInfo.SetupDirectives.InstallationSQLFiles = PostInstallationSqlScriptFileName;
                AddScriptInfoFile(archiveCreator, PostInstallationSqlScriptFileName, project.InstallationSQLScript);
            }

            if (!string.IsNullOrWhiteSpace(project.UninstallationSQLScript))
            {
                packageInfo.SetupDirectives.UninstallationSQLFiles = PostUninstallationSqlScriptFileName;
                AddScriptInfoFile(archiveCreator, PostUninstallationSqlScriptFileName, project.UninstallationSQLScript);
            }

            if (!string.IsNullOrWhiteSpace(project.InstallationPSScript))
            {
                packageInfo.SetupDirectives.InstallationPSFiles = PostInstallationPsScriptFileName;
                AddScriptInfoFile(archiveCreator, PostInstallationPsScriptFileName, project.InstallationPSScript);
            }

            if (!string.IsNullOrWhiteSpace(project.UninstallationPSScript))
            {
                packageInfo.SetupDirectives.UninstallationPSFiles = PostUninstallationPsScriptFileName;
                AddScriptInfoFile(archiveCreator, PostUninstallationPsScriptFileName, project.UninstallationPSScript);
            }
            
            AddPackageInfoFile(archiveCreator, packageInfo);
        }

        private PackageInfo GenerateNewPackageInfo(ConfigurationProject project)
        {
            // Version joins the current major and minor numbers, so 3 and 7 give "3.7". Sandboxed
            // is true when Assemblies is null or empty, because All is true on an empty list, and
            // false if any assembly is not deployed to the sandbox. Scripts is null, so it is left
            // out of the JSON.
            var packageInfo = new PackageInfo
            {
                Id = project.ObjectId,
                Description = project.Description,
                Name = project.Name,
                TechnicalName = project.TechnicalName,
                Vendor =  _vendorName,
                Version = $"{project.MajorCurrentVersion}.{project.MinorCurrentVersion}",
                SetupDirectives = new PackageSetupDirectives
                {
                    MaintenanceMode = project.MaintenanceMode,
                    RecycleWebApplication = project.RecycleWebApplication,
                    RestartM42WindowsServices = project.RestartM42WindowsServices,
                    Scripts = null
                },
                Sandboxed = project.Assemblies?.All(a => a.DeployToSandbox) ?? true,
            };

            // Prerequisites exist only when a version bound is set or at least one dependent
            // package is listed; otherwise the property stays null and is omitted. With a version
            // set but no dependent package list, DependentPackages stays null as well.
            if (!string.IsNullOrWhiteSpace(project.MaximumRequiredProductVersion) || !string.IsNullOrWhiteSpace(project.MinimalRequiredProductVersion) || (project.DependentPackages?.Length ?? 0) > 0)
            {
                packageInfo.Prerequisites = new PackagePrerequisites
                {
                    MinimalRequiredProductVersion = project.MinimalRequiredProductVersion,
                    MaximumRequiredProductVersion = project.MaximumRequiredProductVersion,
                    DependentPackages = project.DependentPackages?.Select(package =>
                    {
                        // Looks the package up by its object id; if several rows match, only the
                        // first is used.
                        var result = _dbProvider.GetData(ConfigurationPackageClassBase, "Name, Vendor, PackageID", $"[Expression-ObjectID] = '{package.PackageId}'");
                        // A dependency with no matching row aborts building the whole manifest.
                        if (result.Rows.Count == 0)
                        {
                            throw new PandoraException($"Required Package with Id '{package.PackageId}' not found");
                        }

                        var row = result.Rows[0];

                        // A null vendor in the row becomes an empty string, so that key is still
                        // written, unlike a null top-level Vendor.
                        return new DependentPackageInfo
                        {
                            MinimalRequiredVersion = package.MinimalRequiredVersion,
                            PackageName = row.Field<string>("Name"),
                            Vendor = row.IsNull("Vendor") ? string.Empty : row.Field<string>("Vendor"),
                            Id = row.Field<Guid>("PackageID")
                        };
                    }).ToArray()
                };
            }

            return packageInfo;
        }
        
        private void AddScriptInfoFile(IArchiveCreator archiveCreator, string scriptFileName, string content)
        {
            using (var stream = new MemoryStream())
            {
                // The writer's default encoding is UTF-8 without a byte order mark.
                using (var streamWriter = new StreamWriter(stream))
                {
                    streamWriter.Write(content);
                    // Flushing moves the buffered text into the memory stream, and rewinding lets
                    // AddToArchive copy it from the start; without both steps the entry would be
                    // empty or cut short.
                    streamWriter.Flush();
                    stream.Position = 0;

                    // Path.Combine uses the platform's directory separator between scripts and the
                    // file name.
                    var path = Path.Combine(ScriptsDirectory, scriptFileName);

                    archiveCreator.AddToArchive(path, stream);
                }
            }
        }

        private void AddPackageInfoFile(IArchiveCreator archiveCreator, PackageInfo packageInfo)
        {
            using (var stream = new MemoryStream())
            {
                SaveToStream(stream, packageInfo);

                // SaveToStream leaves the stream open and positioned at its end, so it is rewound
                // before the archive copies it.
                stream.Position = 0;

                archiveCreator.AddToArchive(PackageJsonFileName, stream);
            }
        }

        private static void SaveToStream(Stream stream, PackageInfo packageInfo)
        {
            var settings = new JsonSerializerSettings
            {
                Formatting = Formatting.Indented,
                NullValueHandling = NullValueHandling.Ignore
            };

            var serializer = JsonSerializer.Create(settings);

            // Encoding.UTF8 writes a byte order mark before the JSON, unlike the script files. The
            // leaveOpen argument keeps the memory stream usable after both writers are disposed,
            // and disposing them flushes the serialized text into it.
            using (var streamWriter = new StreamWriter(stream, Encoding.UTF8, 1024, true))
            using (var writer = new JsonTextWriter(streamWriter))
            {
                serializer.Serialize(writer, packageInfo);
            }
        }
    }
}
