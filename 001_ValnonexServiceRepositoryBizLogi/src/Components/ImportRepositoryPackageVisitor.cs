/*
 * Applies an unpacked export package to the repository. Each visit first uploads the item's images
 * from the package folder. It then creates the category, registers or versions the Xaml component,
 * or stores the assembly when the repository does not already have it. PackageFolder and
 * AssembliesManager are plain properties set outside the constructor, and they must be set before
 * the visits that use them. The _uploadedResources list is shared by all visits of one instance,
 * so an image named by several items is uploaded only once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Valnonex.Common;
using Valnonex.Common.DomainModel;
using Valnonex.ServiceRepository.BizLogic.Components.RepositoryAssemblies;
using Valnonex.ServiceRepository.BizLogic.Persistence;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.ServiceRepository.Contracts.Names;
using Valnonex.ServiceRepository.Contracts.ServiceContracts;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    public class ImportRepositoryPackageVisitor : IRepositoryPackageVisitor
    {
        private readonly ILog _log = LoggerManager.GetLog();
        private readonly List<string> _uploadedResources = new List<string>();

        public IXamlComponentService XamlService { get; set; }
        public IRepositoryManagementService ManagementService { get; set; }
        public IRepositoryResourceService ResourceService { get; set; }
        public IImportXamlComponentExtention ImportXamlExtention { get; set; }

        public RepositoryAssembliesManager AssembliesManager { get; set; }

        private ITypeAdapter Adapter { get; set; }
        public string PackageFolder { get; set; }

        public ImportRepositoryPackageVisitor(IXamlComponentService xamlService, IRepositoryManagementService managementService, IRepositoryResourceService resourceService, IImportXamlComponentExtention exportExt)
        {
            XamlService = xamlService;
            ManagementService = managementService;
            ResourceService = resourceService;
            ImportXamlExtention = exportExt;
            Adapter = TypeAdapterFactory.CreateAdapter();
        }

        public void Visit(ExportRepositoryCategoryInfo category)
        {
            UploadImage(category.Icon);

            // An existing category is left untouched; only missing categories are created from the
            // package data.
            if (!ManagementService.HasCategory(category.Id))
            {
                ManagementService.CreateCategory(Adapter.Adapt<ExportRepositoryCategoryInfo, RepositoryCategory>(category));
            }
        }

        public void Visit(ExportXamlComponentInfo component)
        {
            _log.Debug("Importing xaml component '{0}'", component.Name);

            UploadImage(component.Icon);
            UploadImage(component.Diagram);
           
            // An existing component is compared by the MD5 of its UTF-8 text. The content
            // XamlService returns for the id is checked against the imported Xaml, each as a
            // dashed hex string. A new version is registered only when the texts differ in any
            // way, whitespace included.
            if (XamlService.HasComponent(component.Id))
            {
                MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                string releaseVersionHash = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(XamlService.GetContent(component.Id))));
                string importHash = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(component.Xaml)));
                if (releaseVersionHash != importHash)
                {
                    _log.Debug("Registering new version for component '{0}'", component.Name);
                    ImportXamlExtention.RegisterVersion(component);
                    _log.Debug("New version for component '{0}' was registered", component.Name);
                }
                else
                {
                    _log.Debug("Xaml of current version for component '{0}' is the same as imported one. Skip component.", component.Name);
                }
            }
            else
            {
                _log.Debug("Registering new xaml component '{0}'", component.Name);
                ImportXamlExtention.Register(component);
                _log.Debug("xaml component '{0}' was registered", component.Name);
            }
           
            _log.Debug("xaml component was imported '{0}'", component.Name);
        }

        private void UploadImage(string fileName)
        {
            if (string.IsNullOrEmpty(fileName) || _uploadedResources.Contains(fileName))
            {
                return;
            }
            try
            {
                // we need the file name to check the duplications
                _uploadedResources.Add(fileName);
                
                // The name was recorded just above, before this open, so a failed read or upload
                // is not retried for the same name. The file is looked up under Images, the layout
                // the export side writes.
                using (FileStream file = File.OpenRead(GetPathInside(Path.Combine(PackageFolder, "Images"), fileName)))
                {
                    ResourceService.ImageUpload(fileName, file);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged at debug level only, so a missing image never stops the
                // import.
                _log.Debug("Image was not imported: ", ex);
            }
        }

        public void Visit(RepositoryPackage package)
        {
        }

        public void Visit(ExportAssemblyInfo assembly)
        {
            _log.Debug("Importing assembly '{0}'", assembly.Name);
            // Assemblies are matched by name only. When one with that name exists, the package
            // copy is skipped. Otherwise it is stored from the Assemblies subfolder under the
            // package's assembly id.
            if (AssembliesManager.FindAssemblyIdByName(assembly.Name) == Guid.Empty)
            {
                AssembliesManager.PutAssemblyToRepository(GetPathInside(Path.Combine(PackageFolder, "Assemblies"), assembly.Name), assembly.Id);
            }
            else
            {
                _log.Debug("Assembly '{0}' already exists in repository", assembly.Name);
            }
            _log.Debug("assembly was imported '{0}'", assembly.Name);
        }

        /// <summary>
        /// Uses the same containment rule as the package builder. The resolved path must start with
        /// the base folder plus a trailing separator, compared without case, or an IOException is
        /// raised. This keeps a name like ..\..\x out of the image and assembly paths.
        /// </summary>
        private static string GetPathInside(string baseFolder, string relativePath)
        {
            string root = Path.GetFullPath(baseFolder == string.Empty ? "." : baseFolder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(Path.Combine(root, relativePath));
            if (!fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException(string.Format("Path '{0}' is outside of the package folder.", relativePath));
            }
            return fullPath;
        }
    }

}
