// Stand-in for the application platform: the files uploaded to the file storage.
using System;
using System.IO;

namespace Valnonex.Common
{
    public interface IFileStorageService
    {
        /// <summary>The content of a stored file; its name in fileName.</summary>
        Stream Download(Guid fileId, ref string fileName);
    }
}
