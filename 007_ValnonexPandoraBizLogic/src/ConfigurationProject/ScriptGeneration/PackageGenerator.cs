/*
 * Builds a downloadable zip package from a stored configuration project and lists the conflicts
 * its install would cause. Generate loads the project, removes changes that fail validation,
 * adjusts version numbers, fills an archive from the resolver with merged assemblies, files from
 * every IPackageFileAdder, workspaces and project files, saves the changed project and returns the
 * archive bytes. GetConflicts exports the objects named by each change, collects project-related
 * ids from every change, and keeps only conflicts from object changes whose reference id is not
 * among those ids. The vendor name read at construction prefixes every file name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.IO;
using Valnonex.Common;
using Valnonex.Contracts.Common.Security;
using Valnonex.Contracts.Platform.Licensing;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.BizLogic.Export;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Pandora.Contracts.Export;
using Valnonex.Pandora.Persistence.Contracts.ConfigurationProject;

using Valnonex.Pandora.Contracts.Entity;
namespace Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration
{
    using ConfigurationProject = Valnonex.Pandora.Contracts.ConfigurationProject.ConfigurationProject;

    /// <summary>
    /// Generates packages from configuration projects using a secific archive creator abstraction.
    /// </summary>
    public class PackageGenerator : IPackageGenerator
    {
        private readonly IConfigurationProjectRepository _repository;
        private readonly IPandoraUserProfile _userProfile;
        private readonly IFilePackageGenerator _filePackageGenerator;
        private readonly IDependencyResolver _resolver;
        private readonly IConfigurationProjectValidation _projectValidation;

        private readonly string _logPrefix;
        private readonly ILog _logger;

        /// <summary>
        /// Stays null when the license has no default product certificate; CreateFileName then uses
        /// an empty string, so the name begins with an underscore.
        /// </summary>
        private string _vendorName;

        /// <summary>
        /// Creates a new PackageGenerator instance using the given arguments.
        /// </summary>
        /// <param name="repository">Depository used to access configuration project data.</param>
        /// <param name="userProfile">User profile of the creator of the package.</param>
        /// <param name="licenseProvider">Current license of the hub instance.</param>
        /// <param name="filePackageGenerator">File package generator.</param>
        /// <param name="resolver">Supplies strategies depending on the type of configuration project change.</param>
        /// <param name="projectValidation">Validation service for configuration project changes.</param>
        /// <param name="logger">Log for writing log messages.</param>
        public PackageGenerator(IConfigurationProjectRepository repository, IPandoraUserProfile userProfile, ILicenseProvider licenseProvider, IFilePackageGenerator filePackageGenerator,
            IDependencyResolver resolver, IConfigurationProjectValidation projectValidation, ILog logger)
        {
            _repository = repository;
            _userProfile = userProfile;
            _filePackageGenerator = filePackageGenerator;
            _resolver = resolver;
            _projectValidation = projectValidation;
            _logPrefix = nameof(PackageGenerator);
            _logger = logger;

            // Read once here, so the vendor name in file names reflects the license as it was when
            // this instance was created.
            SetVendorName(licenseProvider);
        }

        private void SetVendorName(ILicenseProvider licenseProvider)
        {
            if (licenseProvider.DefaultProductCertificate != null)
            {
                _vendorName = licenseProvider.DefaultProductCertificate.CustomerName;
            }
        }

        /// <summary>
        /// Generates a package from a specific configuration project
        /// </summary>
        /// <param name="projectObjectId">Id of the project to generate a package from</param>
        /// <param name="generateReleasePackage">Switch to include the release version</param>
        /// <param name="increaseMajor">Switch to increment the current major version</param>
        /// <param name="increaseMinor">Switch to increment the current minor version</param>
        /// <param name="fileName">File name of the new package</param>
        /// <returns>The package as byte array</returns>
        public byte[] Generate(Guid projectObjectId, bool generateReleasePackage, bool increaseMajor, bool increaseMinor, out string fileName)
        {
            ConfigurationProject project = _repository.GetProject(projectObjectId);
            // The out parameter must be assigned on every path, including the early null return
            // for an unknown project id.
            fileName = null;
            if (project == null)
            {
                return null;
            }

            // Invalid changes are removed before the version update and packing, and the save
            // below persists that removal together with the new version numbers.
            ValidateProjectChanges(project);
            UpdateProjectVersion(project, generateReleasePackage, increaseMajor, increaseMinor);

            // The archive must be initialized before any packing call writes into it.
            var archiveCreator = _resolver.Get<IArchiveCreator>();
            archiveCreator.InitializeNewArchive();

            // deploy assemblies
            if (project.Assemblies != null)
            {
                // Packing the merged list writes each assembly once, even when the project lists
                // it several times under different letter casing.
                var mergedAssemblies = MergeAssemblies(project.Assemblies);
                foreach (var assemblyRef in mergedAssemblies)
                {
                    // The packer's return value decides whether the assembly, and each project
                    // entry merged into it, is also marked for sandbox deployment.
                    var deployToSandbox = _filePackageGenerator.PackAssembly(archiveCreator, assemblyRef, packageId: project.ObjectId);
                    // Writes the sandbox flag back to every original entry with the same
                    // case-insensitive file name, because only project.Assemblies is saved; the
                    // merged copies are discarded.
                    foreach (var projectAssembly in project.Assemblies.Where(a => a.AssemblyFileName.ToLower() == assemblyRef.AssemblyFileName.ToLower()))
                    {
                        projectAssembly.DeployToSandbox = deployToSandbox;
                    }
                }
            }

            // pack external files
            foreach (var implemented in _resolver.GetAll<IPackageFileAdder>())
            {
                implemented.AddFiles(project, archiveCreator);
            }

            // The stored value is a comma-separated list, so "A,B" packs workspaces "A" and "B";
            // blank entries are not removed by this Split.
            if (!string.IsNullOrEmpty(project.UUXWorkspaces))
            {
                _filePackageGenerator.PackWorkSpaces(archiveCreator, project.UUXWorkspaces.Split(','));
            }

            // pack project changes
            _filePackageGenerator.PackFiles(archiveCreator, project.Files);

            // Computed after UpdateProjectVersion, so the name carries the new version numbers.
            fileName = CreateFileName(project);
            _repository.SaveChanges(project, _userProfile.UserId);

            return archiveCreator.Generate();
        }

        /// <summary>
        /// Returns a list of conflicts, which will occur when installing the configuration project.
        /// </summary>
        /// <param name="projectObjectId">The object id of the configuration project.</param>
        /// <returns>A list of conflicts, which will occur when the project will be installed.</returns>
        public IEnumerable<ExternalReference> GetConflicts(Guid projectObjectId)
        {
            var exporter = _resolver.Get<IExportManager>();
            var conflicts = new ConflictSet();
            // Ids of project-related objects gathered from every change, object changes or not,
            // and used at the end to drop conflicts that point back into the project.
            var allProjectIds = new HashSet<Guid>();

            var project = _repository.GetProject(projectObjectId);
            // An unknown project or one without changes yields an empty result rather than null.
            if (project?.Changes == null)
            {
                return Array.Empty<ExternalReference>();
            }

            foreach (var change in project.Changes)
            {
                var entityObjects = GetEntityObjectsFromChange(change);

                // Only object changes contribute conflicts; every other change type contributes
                // only project-related ids.
                if (change is DataChanges.ConfigurationProjectObjectChange)
                {
                    if (entityObjects.Length == 0)
                    {
                        continue;
                    }

                    var resultDataSet = exporter.ExportToDataSet(entityObjects, ExportOptions.ObjectAndMnRelations, false, null, null, projectObjectId);

                    if (resultDataSet != null && resultDataSet.Tables.Count > 0)
                    {
                        var projectIds = ExtractProjectIdsFromDataSet(resultDataSet, exporter);
                        allProjectIds.UnionWith(projectIds);

                        var foundConflicts = exporter.DetectConflicts(resultDataSet, projectObjectId, change);
                        // With subchanges present, conflicts are narrowed to the User and Role
                        // subchange data. If none of the subchanges qualify, the set is empty and
                        // every conflict of this change is dropped.
                        if (foundConflicts.Any() && change.SubChange?.Any() == true)
                        {
                            var checkTypes = new []
                            {
                                ConfigurationProjectChangeAffectedArtifactType.User,
                                ConfigurationProjectChangeAffectedArtifactType.Role
                            };
                            var subChanges = change
                                .SubChange
                                .OfType<ConfigurationProjectChangeDetails>()
                                .Where(c => checkTypes.Contains(c.AffectedArtifactType) && !string.IsNullOrWhiteSpace(c.Data))
                                .Select(c => c.Data)
                                .ToHashSet();

                            // Keeps a conflict only if "schema.attribute" matches a subchange's
                            // data, e.g. data "Person.Email" keeps a conflict with schema "Person"
                            // and attribute "Email".
                            foundConflicts = foundConflicts
                                .Where(c => subChanges.Contains(c.ExportedObjectSchemaName + "." + c.ConflictingAttribute));
                        }

                        conflicts.AddRange(foundConflicts);
                    }
                }
                else
                {
                    CollectProjectIds(projectObjectId, allProjectIds, entityObjects, exporter);
                }
            }

            // The query is lazy: it filters and sorts by ChangeOrder only when the caller
            // enumerates it, after all ids are collected.
            return conflicts.Objects.Where(o => !allProjectIds.Contains(o.ExternalReferenceId)).OrderBy(o => o.ChangeOrder);
        }

        /// <summary>
        /// Builds export keys from a change: the comma-separated ObjectIds, trimmed, plus ObjectId
        /// when it is set and not empty. Entries that do not parse as a Guid are dropped, and
        /// duplicates are kept. For example, " g1 , bad" with ObjectId g2 gives two objects, g1 and
        /// g2. Without a schema name it returns an empty array.
        /// </summary>
        private EntityObject[] GetEntityObjectsFromChange(IConfigurationProjectChange change)
        {
            if (string.IsNullOrWhiteSpace(change.SchemaName))
                return Array.Empty<EntityObject>();

            var objectIds = change.ObjectIds?.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                                     .Select(id => id.Trim())
                                     .ToList() ?? Enumerable.Empty<string>().ToList();

            if (change.ObjectId.HasValue && change.ObjectId != Guid.Empty)
            {
                objectIds.Add(change.ObjectId.Value.ToString());
            }

            return objectIds
                .Select(id => Guid.TryParse(id, out var guid) ? guid : Guid.Empty)
                .Where(guid => guid != Guid.Empty)
                .Select(guid => new EntityObject
                {
                    ObjectId = guid,
                    TypeName = change.SchemaName
                })
                .ToArray();
        }

        /// <summary>
        /// Runs the same export as the object-change path in GetConflicts but only adds the
        /// resulting project-related ids, skipping conflict detection.
        /// </summary>
        private void CollectProjectIds(Guid projectObjectId, HashSet<Guid> allProjectIds, EntityObject[] projectEntityObjects, IExportManager exportManager)
        {
            if (projectEntityObjects == null || projectEntityObjects.Length == 0)
                return;

            var projectDataSet = exportManager.ExportToDataSet(
                 projectEntityObjects,
                 ExportOptions.ObjectAndMnRelations, false, null, null,
                 projectObjectId
             );

            if (projectDataSet == null || projectDataSet.Tables.Count == 0)
                return;

            var projectIds = ExtractProjectIdsFromDataSet(projectDataSet, exportManager);
            allProjectIds.UnionWith(projectIds);
        }

        /// <summary>
        /// Unions the project-related ids the export manager finds in each table of the data set
        /// into one set.
        /// </summary>
        private static HashSet<Guid> ExtractProjectIdsFromDataSet(DataSet dataSet, IExportManager exportManager)
        {
            var allProjectIds = new HashSet<Guid>();

            foreach (DataTable table in dataSet.Tables)
            {
                var projectRelatedGuids = exportManager.GetProjectRelatedGuids(table);
                foreach (var guid in projectRelatedGuids)
                {
                    allProjectIds.Add(guid);
                }
            }

            return allProjectIds;
        }

        /// <summary>
        /// Merges entries by case-insensitive file name, keeping the first entry's name and OR-ing
        /// the bin, service bin and service repository flags. For example, "A.dll" with bin and
        /// "a.DLL" with service bin become one "A.dll" entry with both flags. New objects are
        /// created, so the inputs are not changed, and DeployToSandbox is not copied to them.
        /// </summary>
        private ConfigurationProjectAssembly[] MergeAssemblies(ConfigurationProjectAssembly[] assemblies) {
            var mergedAssemblies = new Dictionary<string, ConfigurationProjectAssembly>();

            foreach (var assembly in assemblies) {
                if (mergedAssemblies.TryGetValue(assembly.AssemblyFileName.ToLower(), out var existingAssembly)) {
                    existingAssembly.DeployToBin |= assembly.DeployToBin;
                    existingAssembly.DeployToSvcBin |= assembly.DeployToSvcBin;
                    existingAssembly.DeployToServiceRepository |= assembly.DeployToServiceRepository;
                } else {
                    var newAssembly = new ConfigurationProjectAssembly {
                        AssemblyFileName = assembly.AssemblyFileName,
                        DeployToBin = assembly.DeployToBin,
                        DeployToSvcBin = assembly.DeployToSvcBin,
                        DeployToServiceRepository = assembly.DeployToServiceRepository
                    };
                    mergedAssemblies[assembly.AssemblyFileName.ToLower()] = newAssembly;
                }
            }

            return mergedAssemblies.Values.ToArray();
        }

        /// <summary>
        /// Produces "vendor_project_major.minor.zip", using TechnicalName and falling back to Name.
        /// For example, vendor "Big Co", no technical name, name "Sales App" and version 2.3 give
        /// "BigCo_SalesApp_2.3.zip". A null version part prints as empty.
        /// </summary>
        private string CreateFileName(ConfigurationProject project)
        {
            return
                $"{MakeValidFileName(_vendorName ?? string.Empty)}_{MakeValidFileName(project.TechnicalName ?? project.Name)}_{project.MajorCurrentVersion}.{project.MinorCurrentVersion}.zip";
        }

        /// <summary>
        /// Strips every character the current platform forbids in file names, then removes spaces,
        /// so the result can be used directly as an archive name.
        /// </summary>
        private string MakeValidFileName(string name)
        {
            var invalidFileNameChars = Path.GetInvalidFileNameChars();
            foreach (var c in invalidFileNameChars)
            {
                var myChar = c.ToString();
                name = name.Replace(myChar, "");
            }

            return name.Replace(" ", "");
        }

        /// <summary>
        /// A null major becomes 1 and a null minor becomes 0; otherwise each is incremented.
        /// Raising the major does not reset the minor, so 1.4 with both flags becomes 2.5. A
        /// release package copies CurrentVersion after these increments.
        /// </summary>
        private void UpdateProjectVersion(ConfigurationProject project, bool generateReleasePackage, bool increaseMajor,
            bool increaseMinor)
        {
            if (increaseMajor)
            {
                project.MajorCurrentVersion = project.MajorCurrentVersion == null ? 1 : project.MajorCurrentVersion + 1;
            }

            if (increaseMinor)
            {
                project.MinorCurrentVersion = project.MinorCurrentVersion == null ? 0 : project.MinorCurrentVersion + 1;
            }

            if (generateReleasePackage)
            {
                project.MajorReleaseVersion = project.CurrentVersion.Major;
                project.MinorReleaseVersion = project.CurrentVersion.Minor;
            }
        }

        private void ValidateProjectChanges(ConfigurationProject project)
        {
            // Wraps the changes in a separate list, so removing items from project.Changes inside
            // the loop does not disturb the iteration.
            var projectChanges = project.Changes.Select(item => new ConfigurationProjectChange(item)).ToList();

            foreach (var validateProjectChange in projectChanges)
            {
                var validationResult = _projectValidation.ValidateChange(validateProjectChange);
                if (validationResult.IsValid == false)
                {
                    //remove not valid configuration project changes
                    project.Changes.RemoveAll(change => change.ObjectId == validateProjectChange.Id);
                    _logger.Info($"{_logPrefix}: Configuration Project Change is not valid, '{validationResult.ErrorMessage}'.");
                }
            }
        }
    }
}
