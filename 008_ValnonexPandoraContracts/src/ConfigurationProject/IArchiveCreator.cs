using System.IO;

namespace Valnonex.Pandora.Contracts.ConfigurationProject
{
    /// <summary>
    /// Project package generator
    /// </summary>
    public interface IArchiveCreator
    {
        /// <summary>
        /// Initialize new archive
        /// </summary>
        void InitializeNewArchive();

        /// <summary>
        /// Generate new package
        /// </summary>
        /// <returns>Package data</returns>
        byte[] Generate();

        /// <summary>
        /// Add file to archive
        /// </summary>
        /// <param name="fileName">File name</param>
        /// <param name="content">File content</param>
        void AddToArchive(string fileName, Stream content);

        /// <summary>
        /// Add file to archive
        /// </summary>
        /// <param name="fileName">File name</param>
        /// <param name="path">Path to file</param>
        /// <param name="content">File content</param>
        void AddToArchive(string fileName, string path, Stream content);
    }
}
