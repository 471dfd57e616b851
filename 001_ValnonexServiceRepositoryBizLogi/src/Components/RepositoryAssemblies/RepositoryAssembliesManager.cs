/*
 * Keeps workflow assembly files in the repository's assemblies folder in step with their database
 * records, which are reached through IDbProvider under the
 * PLSLWorkflowAssemblyLibraryClassAssembly class. Per-assembly calls resolve a stored Name to
 * whatever AssemblyHelper.FindLoadedAssembly returns, or else to a path in the repository folder,
 * and hand that to AssemblyHelper. An upload first checks the blob container and the assembly
 * attributes. It then validates components already registered from a same-named file, copies the
 * file into the folder, sends the copy to the blob service and writes the record through
 * StoreAssembly. The binary component repository supplies both the activity filtering and the
 * upload validation.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Valnonex.Blob.Contracts;
using Valnonex.Common;
using Valnonex.Common.DomainModel;
using Valnonex.Resources;
using Valnonex.ServiceRepository.BizLogic.Components.Repositories;
using Valnonex.ServiceRepository.Contracts.Components;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.ServiceRepository.Contracts.Faults;

namespace Valnonex.ServiceRepository.BizLogic.Components.RepositoryAssemblies
{
    public class RepositoryAssembliesManager
    {
        /// <summary>
        /// Class ID passed to GetClassValue, CreateFragment and GetSpsFragment; GetData is given
        /// the string class name declared below instead.
        /// </summary>
        public static readonly Guid PLSLWorkflowAssemblyLibraryClassAssemblyId = Guid.Parse("ab8a6db2-c6c1-e111-37b7-002556cc0845");
        /// <summary>
        /// Written into the UsedInTypePLSLWorkflowAssemblyLibraryType field of each record that
        /// StoreAssembly creates; updates leave that field alone.
        /// </summary>
        public static readonly Guid PLSLWorkflowAssemblyLibraryObjectId = Guid.Parse("338F522C-DDC1-E111-37B7-002556CC0845");
        public static readonly string PLSLWorkflowAssemblyLibraryClassAssembly = "PLSLWorkflowAssemblyLibraryClassAssembly";
        /// <summary>
        /// Never null after construction; it supplies the assemblies folder, full paths for stored
        /// names and the list of assembly files.
        /// </summary>
        private readonly IRepositorySettings _repositorySettings;
        private readonly IDbProvider _dbProvider;
        private readonly IBlobService _blobService;
        private readonly ILog _log = LoggerManager.GetLog();

        public IBinaryComponentRepository BinaryRepository { get; private set; }

        /// <summary>
        /// Consulted only when a file whose name already has a record is uploaded again and that
        /// assembly has registered components.
        /// </summary>
        public IBinaryComponentValidator Validator { get; set; }

        public RepositoryAssembliesManager(IBinaryComponentRepository binaryRepository, IBinaryComponentValidator validator, IDbProvider dbProvider, IRepositorySettings repositorySettings, IBlobService blobService)
        {
            BinaryRepository = binaryRepository;
            Validator = validator;
            _dbProvider = dbProvider;
            // A null settings argument falls back to a RepositorySettingsWrapper, so later calls
            // need no null check.
            _repositorySettings = repositorySettings ?? new RepositorySettingsWrapper();
            _blobService = blobService;
        }

        /// <summary>
        /// Passes null settings, so the default RepositorySettingsWrapper is used.
        /// </summary>
        public RepositoryAssembliesManager(IBinaryComponentRepository binaryRepository, IBinaryComponentValidator validator, IDbProvider dbProvider, IBlobService blobService)
            : this(binaryRepository, validator, dbProvider, null, blobService)
        {

        }

        /// <summary>
        /// Get information about assemblies registered in the Repository
        /// </summary>
        /// <param name="criteria">Search criteria</param>
        /// <returns></returns>
        public RepositoryAssemblyInfo[] GetAssemblies(AssemblySearchCriteria criteria = null)
        {
            // Stays empty when criteria is null or both lists are null or empty; with both lists
            // set, the two IN conditions are joined with AND, so a row must match an ID and a
            // Name.
            var whereCondition = string.Empty;
            if (criteria != null)
            {
                if (criteria.Ids != null && criteria.Ids.Length > 0)
                {
                    whereCondition = AsqlHelper.BuildInCondition("ID", criteria.Ids);
                }
                if (criteria.Names != null && criteria.Names.Length > 0)
                {
                    if (whereCondition.Length > 0)
                    {
                        whereCondition += " AND ";
                    }
                    whereCondition += AsqlHelper.BuildInCondition("Name", criteria.Names);
                }
            }
            var table = _dbProvider.GetData(PLSLWorkflowAssemblyLibraryClassAssembly, "ID, Name, FileCreatedDate, FileProductName, FileVersion", whereCondition);
            var result = table.Rows.Cast<DataRow>().Select(row => new RepositoryAssemblyInfo()
            {
                Id = (Guid)row["ID"],
                Name = row["Name"].ToString(),
                ProductName = row["FileProductName"].ToString(),
                Version = row["FileVersion"].ToString()
            }).ToList();
            return result.ToArray();
        }

        /// <summary>
        /// Throws AssemblyNotFound when the ID has no stored Name. The returned path is built from
        /// that Name even when no such file exists, and callers check it themselves; a non-null
        /// assembly lets them skip the file entirely.
        /// </summary>
        private string GetAssemblyById(Guid assemblyId, out Assembly assembly)
        {
            var name = _dbProvider.GetClassValue(PLSLWorkflowAssemblyLibraryClassAssemblyId, assemblyId, "Name");
            if (name == null)
            {
                throw new RepositoryAssemblyOperationException(
                    string.Format("Assembly with ID = '{0}' not found in Repository", assemblyId),
                    RepositoryAssemblyOperationErrorCode.AssemblyNotFound);
            }
            assembly = AssemblyHelper.FindLoadedAssembly(name);
            return _repositorySettings.GetFullAssemblyPath(name.ToString());
        }

        /// <summary>
        /// Get properties of a workflow activity, which belongs to assembly
        /// </summary>
        /// <param name="assemblyId">Assembly ID</param>
        /// <param name="componentType">Full type name of a workflow activity to get properties of</param>
        /// <returns></returns>
        public WorkflowComponentPropertyInfo[] GetBinaryComponentProperties(Guid assemblyId,
            string componentType)
        {
            Assembly assembly = null;
            var path = GetAssemblyById(assemblyId, out assembly);
            // A non-null assembly takes priority, and properties are then resolved with a null
            // path. Only otherwise is the repository file read, and a missing file throws
            // AssemblyNotFound.
            if (assembly != null)
            {
                return AssemblyHelper.GetComponentProperties(componentType, null);
            }
            if (File.Exists(path))
            {
                return AssemblyHelper.GetComponentProperties(componentType, path);
            }
            throw new RepositoryAssemblyOperationException(
                    string.Format("File '{0}' for Assembly with ID = '{1}' not found in Repository", path, assemblyId),
                    RepositoryAssemblyOperationErrorCode.AssemblyNotFound);
        }

        /// <summary>
        /// Get workflow activities within the assembly
        /// </summary>
        /// <param name="assemblyId">Assembly ID</param>
        /// <returns>Array of workflow acitivity types</returns>
        public string[] GetAssemblyNotRegisteredActivityTypes(Guid assemblyId)
        {
            Assembly assembly = null;
            var path = GetAssemblyById(assemblyId, out assembly);
            string[] activities = null;
            // Same resolution order as GetBinaryComponentProperties, but different AssemblyHelper
            // calls serve the assembly and the file case.
            if (assembly != null)
            {
                activities = AssemblyHelper.GetActivitiesFromAssembly(assembly);
            }
            else if (File.Exists(path))
            {
                activities = AssemblyHelper.FindWorkflowActivityTypes(path);
            }
            else
            {
                throw new RepositoryAssemblyOperationException(
                                        string.Format("File '{0}' for Assembly with ID = '{1}' not found in Repository", path, assemblyId),
                                        RepositoryAssemblyOperationErrorCode.AssemblyNotFound);
            }
            // The registry is queried only when activities were found; a null or empty list is
            // returned as produced.
            if (activities != null && activities.Length > 0)
            {
                var registeredComponents = BinaryRepository.GetComponents(new AdvancedComponentSearchCreteria() { AssemblyIds = new Guid[] { assemblyId } });
                if (registeredComponents != null && registeredComponents.Length > 0)
                {
                    // A registered component removes a type when its ImplementationType starts
                    // with the type name plus a comma, ignoring case. E.g. 'Ns.Copy' is removed by
                    // 'ns.copy, Lib' but not by 'Ns.CopyAll, Lib', because the comma stops a
                    // shorter name from matching a longer one.
                    activities = activities.Where(type => !registeredComponents.Any(regCom => regCom.ImplementationType.IndexOf(type + ",", StringComparison.InvariantCultureIgnoreCase) == 0)).ToArray();
                }
            }
            return activities;
        }

        /// <summary>
        /// Place specified assembly to the Repository's local folder and register it in database
        /// </summary>
        /// <param name="filePath">Filename of an assembly to put in the repository</param>
        /// <returns>ID of registered assembly</returns>
        public Guid PutAssemblyToRepository(string filePath)
        {
            // Guid.Empty asks for no particular ID: an existing record keeps its ID, and a new one
            // gets a generated Guid.
            return PutAssemblyToRepository(filePath, Guid.Empty);
        }

        /// <summary>
        /// Place specified assembly to the Repository's local folder and register it in database
        /// </summary>
        /// <param name="filePath">Filename of an assembly to put in the repository</param>
        /// <returns>ID of registered assembly</returns>
        public Guid PutAssemblyToRepository(string filePath, Guid assemblyId)
        {
            var fileName = Path.GetFileName(filePath);
            if (fileName == null)
            {
                throw new ArgumentException("No file name");
            }
            if (filePath == null)
            {
                throw new ArgumentNullException("filePath");
            }
            // The blob container is checked before any file is touched, so an invalid container
            // leaves the folder and the database unchanged.
            if (!_blobService.IsBlobUrlValid())
            {
                throw new RepositoryAssemblyOperationException(Valnonex.Resources.GRM.GetString(typeof(RepositoryAssembliesManager), "InvalidBlobContainerUrl"),
                   RepositoryAssemblyOperationErrorCode.AssemblyInvalid);
            }
            _log.Debug("Moving assembly {0} to Repository ", filePath);
            string dest = Path.Combine(_repositorySettings.AssembliesFolder, fileName);
            // Captured before the copy below overwrites the destination; it is used only to decide
            // whether to run the read-only check.
            var isFileExists = File.Exists(dest);

            // Attributes come from the upload source, not the destination. A null result rejects
            // the file before anything is copied.
            AssemblyInfo info = AssemblyHelper.ReadAssemblyAttributes(filePath);
            if (info == null)
            {
                throw new RepositoryAssemblyOperationException(
                    string.Format(
                        Valnonex.Resources.GRM.GetString(typeof(RepositoryAssembliesManager), "FileNotNetAssembly"),
                        fileName),
                    RepositoryAssemblyOperationErrorCode.AssemblyInvalid);
            }
            // Records are matched by file name, so uploading a file with an existing name updates
            // that record instead of adding one.
            Guid id = FindAssemblyIdByName(fileName);
            if (id != Guid.Empty)
            {
                // A caller-supplied ID must equal the existing record's ID; a mismatch stops the
                // upload before any copy.
                if (assemblyId != Guid.Empty && assemblyId != id)
                {
                    throw new InvalidOperationException(
                        LocalizationHelper.GetResourceString(typeof(RepositoryAssembliesManager),
                            "AssemblyAlreadyExistsWithDifferentId"));
                }
                var uploadFile = new FileInfo(filePath);
                var existingFile = new FileInfo(dest);
                // An upload counts as identical when it has the same length and was created less
                // than one second apart from the stored copy; Guid.Empty is then returned and nothing
                // is changed.
                if (existingFile.Exists && uploadFile.Length == existingFile.Length 
                        && Math.Abs(uploadFile.CreationTime.Subtract(existingFile.CreationTime).TotalSeconds)<1)
                {
                    _log.Info("The attempt to upload the file {0} identical to the existing file", dest);
                    return Guid.Empty;
                }
                // Components already registered from this assembly are turned into registration
                // inputs and checked against the upload's own directory. Validator throws on
                // failure, and type uniqueness is not checked.
                var typeAdapter = TypeAdapterFactory.CreateAdapter();
                RegisterBinaryComponentInfo[] components = BinaryRepository.GetComponents(new AdvancedComponentSearchCreteria() { AssemblyIds = new Guid[] { id} })
                    .Select(typeAdapter.Adapt<BinaryComponentInfo, RegisterBinaryComponentInfo>)
                    .ToArray();
                if (components.Length > 0)
                {
                    Validator.CanRegister(components, checkTypeUniquety: false, throwException: true, 
                                        assembliesFolder: new FileInfo(filePath).Directory.FullName);
                }
            }

            if (isFileExists)
            {
                // Runs FileHelper.CheckReadOnly on the stored copy before File.Copy overwrites it.
                FileHelper.CheckReadOnly(dest);
            }
            // When no ID was given, the existing record's ID is reused, which may be
            // Guid.Empty if the file has no record.
            if (assemblyId == Guid.Empty)
            {
                assemblyId = id;
            }
            // The file is copied, then sent to the blob, then recorded. If either file step
            // throws, no record is written or updated.
            File.Copy(filePath, dest, true);
            _blobService.UploadToBlob(dest);
            // isNew is true when the name had no record. No record plus ID X creates record X; no
            // record and no ID creates one under a fresh Guid; an existing record R with no ID
            // updates R.
            id = StoreAssembly(info, assemblyId, id == Guid.Empty);
            _log.Debug("The assembly {0} successfull added/updated in Repository", fileName);
            return id;
        }
        

        /// <summary>
        /// Gets assembly ID in Repository by assembly file name
        /// </summary>
        /// <param name="name">Assembly name with extension</param>
        /// <returns><c>GUID</c> of an assembly or <c>Guid.Empty</c> if there's no such one</returns>
        public Guid FindAssemblyIdByName(string name)
        {
            // Single quotes are doubled before the name goes into the condition, e.g. a'b.dll
            // gives Name = 'a''b.dll'. Null is treated as the empty string, and with several
            // matches the first row's ID wins.
            var table = _dbProvider.GetData(PLSLWorkflowAssemblyLibraryClassAssembly, "ID", string.Format("Name = '{0}'", (name ?? string.Empty).Replace("'", "''")));
            return table.Rows.Count > 0 ? (Guid)table.Rows[0]["ID"] : Guid.Empty;
        }


        /// <summary>
        /// Get the information of the allowed custom assemblies 
        /// </summary>
        /// <returns> array of the Custom assembly</returns>
        public AssemblyInfo[] GetAllowedAssemblyNames()
        {
            var table = _dbProvider.GetData(PLSLWorkflowAssemblyLibraryClassAssembly, "Name", "Type=1");
            if (table.Rows.Count > 0)
            {
                // Only rows with Type=1 are read; null names are skipped and every '.dll'
                // occurrence is removed case-sensitively, so 'Lib.dll' becomes 'Lib' while
                // 'Lib.DLL' stays as is.
                return table.AsEnumerable().Where(a => !a.IsNull("Name")).Select(a => new AssemblyInfo
                {
                    Name = a.Field<string>("Name").Replace(".dll", "")
                }).ToArray();
            }
            // Empty array rather than null when nothing matches.
            return new AssemblyInfo[0];
        }

        #region Internal methods

        /// <summary>
        /// Creates a record when id is Guid.Empty or isNew is set, keyed by id or by a new Guid
        /// when id is empty; otherwise loads the existing record. Name, first upload date and
        /// library link are set only on creation, so a re-upload keeps them. File date, upload
        /// date, product name and version are overwritten each time, with empty strings stored as
        /// DBNull. The ID is read after Update.
        /// </summary>
        internal Guid StoreAssembly(AssemblyInfo info, Guid id, bool isNew = false)
        {
            IDbFragment server = id == Guid.Empty | isNew
                                    ? _dbProvider.CreateFragment(PLSLWorkflowAssemblyLibraryClassAssemblyId, 
                                        id == Guid.Empty ? Guid.NewGuid() : id)
                                    : _dbProvider.GetSpsFragment(PLSLWorkflowAssemblyLibraryClassAssemblyId, id);
            if (id == Guid.Empty || isNew)
            {
                server["Name"] = info.Name;
                server["FirstUploadedDate"] = DateTime.UtcNow;
                server["UsedInTypePLSLWorkflowAssemblyLibraryType"] = PLSLWorkflowAssemblyLibraryObjectId;
            }
            server["FileCreatedDate"] = info.CreatedDate;
            server["LastUploadDate"] = DateTime.UtcNow;
            server["FileProductName"] = string.IsNullOrEmpty(info.ProductName) ? (object)DBNull.Value : info.ProductName;
            server["FileVersion"] = string.IsNullOrEmpty(info.Version) ? (object)DBNull.Value : info.Version;
            server.Update();
            return server.ID;
        }

        /// <summary>
        /// Lists every file from the settings' GetAllAssemblies as a bare file name with its last
        /// write time in UTC.
        /// </summary>
        public FileVersion[] GetBinaryComponents()
        {
            var allAssemblies = _repositorySettings.GetAllAssemblies();
            return allAssemblies.Select(file => new FileVersion
            {
                FileName = Path.GetFileName(file), ChangeDate = File.GetLastWriteTimeUtc(file)
            }).ToArray();
        }
        #endregion
    }
}
