/*
 * Writes an export package to disk. The image visits copy icons and diagrams into a staging
 * folder. Visiting the RepositoryPackage then writes its JSON there, zips the folder into a .pkg
 * file beside it and deletes the folder. Because that last visit removes the staging folder, the
 * image visits have to come first or their files are lost. OutputFolder is set per instance from
 * the outbox setting, a timestamp and a new Guid, so two exports do not share a staging folder.
 */
using System;
using System.IO;
using Ionic.Zip;
using Valnonex.Common;
using Valnonex.Common.Json;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.ServiceRepository.Contracts.ServiceContracts;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    public class ExportRepositoryPackageVisitor : IRepositoryPackageVisitor
    {
        private readonly ILog _log = LoggerManager.GetLog();

        private IRepositoryResourceService ResourceService { get; set; }

        public ExportRepositoryPackageVisitor(IRepositoryResourceService resourceService)
        {
            ResourceService = resourceService;
            // The timestamp and Guid are appended directly to the outbox string, so the outbox
            // setting must supply any separator that makes this a subfolder.
            OutputFolder = RepositorySettings.ServiceRepositoryOutBox + DateTime.Now.ToString("MM-dd-yyyy HH mm ss") + Guid.NewGuid().ToString();
        }

        public string OutputFolder { get; set; }

        public string OutFile
        {
            get
            {
                DirectoryInfo info = new DirectoryInfo(OutputFolder);
                // For a staging folder D\abc the file becomes D\RepositoryPackageabc.pkg. The
                // import builder strips RepositoryPackage from the file name to get back to abc.
                return Path.Combine(info.Parent.FullName, "RepositoryPackage" + info.Name + ".pkg");
            }
        }

        public void Visit(ExportRepositoryCategoryInfo category)
        {
            AddImage(category.Icon);
        }

        public void Visit(ExportXamlComponentInfo component)
        {
            AddImage(component.Icon);
            AddImage(component.Diagram);
        }


        public void Visit(ExportBinaryComponentInfo component)
        {
            AddImage(component.Icon);
        }

        public void Visit(RepositoryPackage package)
        {
            try
            {
                //save package data
                _log.Debug("Serializing package data");
                if (!Directory.Exists(OutputFolder))
                {
                    Directory.CreateDirectory(OutputFolder);
                }
                using (StreamWriter file = File.CreateText(Path.Combine(OutputFolder, "RepositoryPackage.xml")))
                {
                    // The file keeps an .xml name although its content is JSON, and the import
                    // side reads that same name.
                    file.Write(new DataContractJsonSerializer().ToJson(package));
                }
                _log.Debug("package data has been serialized");
                //create package zip archive
                _log.Debug("Creating package file");
                using (ZipFile zip = new ZipFile(OutFile))
                {
                    // An empty path inside the archive puts the staged files at the zip root, so
                    // the JSON file and the Images folder sit at top level.
                    zip.AddDirectory(OutputFolder, string.Empty);
                    zip.Save();
                }
                _log.Debug("Package file has been created");
            }
            finally
            {

                // Runs on both success and failure, so no staging folder is left behind.
                if (Directory.Exists(OutputFolder))
                    Directory.Delete(OutputFolder, true);
            }
        }

        private void AddFile(string filePath, Func<Stream> getStream)
        {
            string outputPath = Path.Combine(OutputFolder, filePath);
            _log.Debug("Adding file '{0}' to a package", outputPath);
            var folder = Path.GetDirectoryName(outputPath);
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            // An existing file is kept and the stream factory is never called, so an image shared
            // by several items is downloaded only once.
            if (!System.IO.File.Exists(outputPath))
            {
                using (Stream input = getStream.Invoke())
                {
                    using (var output = System.IO.File.Create(outputPath))
                    {
                        input.CopyTo(output);
                    }
                }
            }
            _log.Debug("file '{0}' was added to a package", outputPath);
        }

        private void AddImage(string imagePath)
        {
            // if no image is set for the property value, we don't copy any image
            if (!string.IsNullOrEmpty(imagePath))
            {
                try
                {
                    // Images land under Images\<path>, which is where the import visitor looks for
                    // them. Any failure is only logged, so a missing image does not stop the
                    // export.
                    AddFile(Path.Combine("Images", imagePath), () => ResourceService.ImageDownload(imagePath));
                }
                catch (Exception ex)
                {
                    _log.Debug("Unable to add image to package : ", ex);
                }
            }
        }
    }
}
