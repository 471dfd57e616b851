/*
 * Declares package building: it packs an assembly, files or workspaces into an IArchiveCreator the
 * caller supplies, checks a file path against a folder, lists folders keyed by int and lists files
 * by mask.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.Pandora.Contracts.ConfigurationProject
{
    public interface IFilePackageGenerator 
    {
        /// <summary>
        /// Localization and config are both packed unless the caller passes false, and the bool
        /// result reports the outcome of the packing.
        /// </summary>
        bool PackAssembly(IArchiveCreator archiveCreator, ConfigurationProjectAssembly packageAssembly, bool includeLocalization = true, bool includeConfig = true, Guid? packageId = null);

        /// <summary>
        /// The result comes back through the bool, errorMessage and the normalized path, so the
        /// path check does not throw by default; throwException is false unless set.
        /// </summary>
        bool IsConfigProjectFilePathValid(string fileFolder, string filePath, out string errorMessage, out string normalizedFilePath, bool throwException = false);

        Dictionary<int, string> GetFileFolders();

        Dictionary<string, string> GetFilesByMask(string pattern);

        void PackFiles(IArchiveCreator archiveCreator, ConfigurationProjectFile[] files);

        void PackWorkSpaces(IArchiveCreator archiveCreator, string[] uuxWorkSpaces);
    }
}
