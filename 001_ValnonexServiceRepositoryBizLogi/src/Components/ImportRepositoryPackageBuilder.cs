/*
 * Unpacks an export .pkg file into a folder next to it and deserializes the RepositoryPackage JSON
 * stored there. The folder name is derived from the package file name. Every archive entry is
 * checked against that folder before it is extracted.
 */
using System;
using System.IO;
using Ionic.Zip;
using Valnonex.Common;
using Valnonex.Common.Json;
using Valnonex.ServiceRepository.Contracts.DataContracts;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    public class ImportRepositoryPackageBuilder
    {
        private readonly ILog _log = LoggerManager.GetLog();

        public ImportRepositoryPackageBuilder(string packageFile)
        {
            PackageFile = packageFile;
            string packagesFolder = Path.GetDirectoryName(PackageFile);
            // Reverses the export naming: D\RepositoryPackageabc.pkg gives the folder D\abc.
            PackageFolder = Path.Combine(packagesFolder, Path.GetFileNameWithoutExtension(PackageFile).Replace("RepositoryPackage", String.Empty));
        }

        public string PackageFile { get; private set; }

        public string PackageFolder { get; private set; }

        public RepositoryPackage Build()
        {
            //extract package data
            if (!Directory.Exists(PackageFolder))
            {
                Directory.CreateDirectory(PackageFolder);
            }
            _log.Debug("Extracting package data");
            using (ZipFile zip = new ZipFile(PackageFile))
            {
                foreach (ZipEntry entry in zip)
                {
                    // Called for its check. An entry such as ..\x resolves outside the folder and
                    // throws before that entry is written.
                    GetPathInside(PackageFolder, entry.FileName);
                    entry.Extract(PackageFolder, ExtractExistingFileAction.OverwriteSilently);
                }
            }
            _log.Debug("Package data has been exctracted");
            //deserialize package data
            _log.Debug("Deserializing package data");
            // Reads the same RepositoryPackage.xml name that the export side writes, and the file
            // holds JSON.
            var package = new DataContractJsonSerializer().GetJsonData<RepositoryPackage>(File.ReadAllText(Path.Combine(PackageFolder, "RepositoryPackage.xml")));
            _log.Debug("Package data has been deserialized");
            return package;
        }

        private static string GetPathInside(string baseFolder, string relativePath)
        {
            // The trailing separator makes the prefix test exact. With root C:\pkg\, a path
            // C:\pkg2\a fails while C:\pkg\Images\a passes. An empty base means the current
            // directory, and the comparison ignores case.
            string root = Path.GetFullPath(baseFolder == string.Empty ? "." : baseFolder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(Path.Combine(root, relativePath));
            if (!fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException(string.Format("Package entry '{0}' is outside of the package folder.", relativePath));
            }
            return fullPath;
        }
    }
}
