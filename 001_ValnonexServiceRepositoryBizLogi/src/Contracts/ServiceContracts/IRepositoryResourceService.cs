/*
 * Declares file transfer for the repository: assembly and image versions, uploads and downloads,
 * XAML download, image search, feedback, and package export and import with previews.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Valnonex.ServiceRepository.Contracts;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.ServiceRepository.Contracts.Components.Monitoring;
using Valnonex.ServiceRepository.Contracts.Workflows;

namespace Valnonex.ServiceRepository.Contracts.ServiceContracts
{
    public interface IRepositoryResourceService
    {
        FileVersion[] GetAssemblyVersions(string[] fileNames);
        Guid AssemblyUpload(string fileName, Stream fileStream);
        Stream AssemblyDownload(string fileName);
        FileVersion[] GetImageVersions(string[] fileNames);
        Stream ImageDownload(string fileName);
        /// <summary>
        /// Takes the version id as a string, where other members use Guid.
        /// </summary>
        Stream XamlDownload(string versionId);
        void ImageUpload(string fileName, Stream fileStream);
        ImageInfo[] GetImages(string folder, string searchPattern);
        void SendFeedback(FeedbackInfo feedback);
        bool FeedbackEnabled();
        Stream Export(Guid[] componentIds);
        RepositoryPackage ExportPreview(Guid[] componentIds);
        /// <summary>
        /// ImportPreview and Import each consume a package stream, so a caller doing both needs a
        /// stream it can read twice, or two streams.
        /// </summary>
        RepositoryPackage ImportPreview(Stream packageData);
        void Import(bool release, Stream packageData);
    }
}
