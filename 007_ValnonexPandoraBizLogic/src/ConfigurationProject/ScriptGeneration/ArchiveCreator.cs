/*
 * Builds a zip archive in memory: InitializeNewArchive must run first, AddToArchive calls then
 * write entries, and Generate finishes the archive and returns its bytes. Once Generate has run,
 * the archive is disposed, so more entries need a new InitializeNewArchive.
 */
using System.IO;
using System.IO.Compression;
using Valnonex.Pandora.Contracts.ConfigurationProject;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration
{
    public class ArchiveCreator : IArchiveCreator
    {
        private MemoryStream _memoryStream;
        private ZipArchive _archive;

        public void InitializeNewArchive()
        {
            _memoryStream = new MemoryStream();
            // The last argument leaves the memory stream open when the archive is disposed, so
            // Generate can still read it afterwards.
            _archive = new ZipArchive(_memoryStream, ZipArchiveMode.Create, true);
        }

        public byte[] Generate()
        {
            // Disposing writes the zip's central directory, so the bytes are only a complete
            // archive after this call.
            _archive.Dispose();

            return _memoryStream.ToArray();
        }

        public void AddToArchive(string fileName, Stream content)
        {
            var fileInArchive = _archive.CreateEntry(fileName);
            using (var fileContent = fileInArchive.Open())
            {
                // Copies from the stream's current position to its end, so callers rewind the
                // stream first.
                content.CopyTo(fileContent);
            }
        }

        public void AddToArchive(string fileName, string path, Stream content)
        {
            var fullPath = string.IsNullOrWhiteSpace(path)
                ? fileName
                : Path.Combine(path, fileName);

            AddToArchive(fullPath, content);
        }
    }
}
