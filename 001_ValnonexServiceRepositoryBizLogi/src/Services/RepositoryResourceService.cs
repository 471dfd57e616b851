/*
 * Serves repository content over a service contract: assemblies, images and XAML version content
 * as streams, plus import and export of component packages. Uploads and downloads combine a
 * caller-supplied relative name with a base folder and go ahead only when
 * IsFilePathInsideDirectory accepts the name's folder part. Incoming streams reach disk through
 * StreamToFile. Download methods open a stream and, when called inside a WCF web operation, set
 * the response content type and length. Package import and export stage data in temporary files
 * and folders that their finally blocks delete.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Text;
using Valnonex.Common;
using Valnonex.Contracts.Platform.Data;
using Valnonex.Contracts.ServiceManagement.ServiceContracts;
using Valnonex.Hosting.Contracts.DependencyResolver;

using Valnonex.Resources;
using Valnonex.ServiceConnection.Contracts;
using Valnonex.ServiceConnection.BizLogic.Operations;
using Valnonex.ServiceRepository.Common.Package;
using Valnonex.ServiceRepository.BizLogic.Components;
using Valnonex.ServiceRepository.BizLogic.Components.Repositories;
using Valnonex.ServiceRepository.BizLogic.Components.RepositoryAssemblies;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.ServiceRepository.Contracts.ServiceContracts;
using Valnonex.Services.Client;

namespace Valnonex.ServiceRepository.BizLogic.Services
{
	public class RepositoryResourceService : IRepositoryResourceService
	{
		/// <summary>
		/// IsImage compares these entries for exact equality with the lowercased result of
		/// Path.GetExtension, which includes the leading dot, so "photo.PNG" yields ".png" and
		/// matches.
		/// </summary>
		static readonly string[] RecognizedImageExtensions = { ".png", ".jpg", ".jpeg", ".jpe", ".jif", ".jfif", ".bmp", ".dib", ".gif", ".ico", ".tif", ".tiff", ".webp", ".eps", ".svg", "ai", ".psd", ".pcd", ".raw", ".arw", ".cr2", ".nrw", ".k25", ".fpx", ".jp2", ".jpx", ".j2k", ".j2c" };
		private readonly ILog _log;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly IRepositorySettings _repositorySettings;

		/// <summary>
		/// The constructor fills this from the service locator. Because it is settable, it can be
		/// replaced afterwards, and AssemblyUpload uses whichever instance is current at call time.
		/// </summary>
		public RepositoryAssembliesManager AssembliesManager { get; set; }

		/// <summary>
		/// The settings are injected, but the log and the assemblies manager come from global
		/// lookups, so ServiceLocator.Current must already be configured when this constructor
		/// runs.
		/// </summary>
		public RepositoryResourceService(IRepositorySettings repositorySettings)
		{
			_repositorySettings = repositorySettings;
			_log = LoggerManager.GetLog();
			AssembliesManager = ServiceLocator.Current.GetInstance<RepositoryAssembliesManager>();
		}

		public FileVersion[] GetAssemblyVersions(string[] fileNames)
		{
			return GetFileVersionsForAssemblies(fileNames);
		}

		/// <summary>
		/// Writes the upload into a fresh randomly named folder under the system temp path and lets
		/// the assemblies manager store it. It returns the Guid the manager produces, and removes
		/// the temporary copy whether or not that call throws.
		/// </summary>
		public Guid AssemblyUpload(string fileName, Stream fileStream)
		{
			var tempFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			// The name may include subfolders such as "lib\a.dll", but rooted names or ones
			// climbing with ".." are rejected before anything is written. A bare name has an empty
			// folder part and resolves to tempFolder itself.
			if (!IsFilePathInsideDirectory(fileName, tempFolder))
			{
				throw new ArgumentException("Path '" + fileName + "' is incorrect.");
			}
			if (!Directory.Exists(tempFolder))
			{
				Directory.CreateDirectory(tempFolder);
			}
			// StreamToFile creates any subfolders taken from the name.
			var tempFile = Path.Combine(tempFolder, fileName);
			StreamToFile(tempFile, fileStream);
			try
			{
				return AssembliesManager.PutAssemblyToRepository(tempFile);
			}
			finally
			{
				// Attributes are reset to Normal so that a read-only flag does not make the
				// deletes fail.
				File.SetAttributes(tempFile, FileAttributes.Normal);
				File.Delete(tempFile);
				File.SetAttributes(tempFolder, FileAttributes.Normal);
				// The recursive delete also removes subfolders that came from the name.
				Directory.Delete(tempFolder, true);
			}
		}

		public Stream AssemblyDownload(string fileName)
		{
			// The containing folder comes from the settings' full path for this name.
			// AssemblyDownloadInternal then recombines it with the name and repeats the
			// containment check.
			var assembliesFolderPath = _repositorySettings.GetFullAssemblyPath(fileName);
			var assembliesFolder = Path.GetDirectoryName(assembliesFolderPath);
			var stream = AssemblyDownloadInternal(assembliesFolder, fileName);
			var wce = WebOperationContext.Current;
			if (wce != null)
			{
				wce.OutgoingResponse.ContentType = "application/x-msdownload";
				// The returned stream stays open for the WCF layer to send and dispose.
				wce.OutgoingResponse.ContentLength = stream.Length;
			}
			return stream;
		}

		public FileVersion[] GetImageVersions(string[] fileNames)
		{
			return GetFileVersionsForImages(fileNames, RepositorySettings.ImagesFolder);
		}

		public Stream ImageDownload(string fileName)
		{
			// Returns null rather than throwing when the file is absent, lies outside the images
			// folder, or has an unrecognized extension.
			var imgPath = Path.Combine(RepositorySettings.ImagesFolder, fileName);

			if (!File.Exists(imgPath) || !IsFilePathInsideDirectory(fileName, RepositorySettings.ImagesFolder) || !IsImage(fileName))
			{
				return null;
			}

			string format = Path.GetExtension(fileName);
			if (string.IsNullOrEmpty(format))
			{
				format = "jpg";
			}
			// Arms match only exact lowercase extensions with their dot. Any other accepted image
			// type, such as ".webp" or ".svg", is served as application/octet-stream.
			var contentType = format switch
			{
				".jpg" => "image/jpeg",
				".jpeg" => "image/jpeg",
				".gif" => "image/gif",
				".png" => "image/png",
				".ico" => "image/x-icon",
				".bmp" => "image/bmp",
				_ => "application/octet-stream",
			};

			var stream = File.OpenRead(imgPath);
			var wce = WebOperationContext.Current;
			if (wce != null)
			{
				wce.OutgoingResponse.ContentType = contentType;
				wce.OutgoingResponse.ContentLength = stream.Length;
			}
			return stream;
		}

		public Stream XamlDownload(string versionId)
		{
			// Both an unparsable string and an all-zero Guid fall into the same ArgumentException
			// with a localized message.
			Guid versionGuid = Valnonex.Common.ConvertHelper.ParseGuid(versionId, Guid.Empty);
			if (versionGuid == Guid.Empty)
			{
				throw new ArgumentException(GetResourceString("UnknownComponentVersionId", versionId));
			}
			var xamlRepository = ServiceLocator.Current.GetInstance<IXamlComponentRepository>();
			var content = xamlRepository.GetVersionContent(versionGuid);

			// UTF-8 encoding keeps every character in the content; ContentLength
			// equals the byte count.
			var stream = new MemoryStream(Encoding.UTF8.GetBytes(content));
			// stream.Length here is the UTF-8 byte count, not the character count.
			var wce = WebOperationContext.Current;
			if (wce != null)
			{
				wce.OutgoingResponse.ContentType = "text/xml";
				wce.OutgoingResponse.ContentLength = stream.Length;
			}

			return stream;
		}

		public void ImageUpload(string fileName, Stream fileStream)
		{
			// An existing image at this path is overwritten after the info log.
			var imgPath = Path.Combine(RepositorySettings.ImagesFolder, fileName);

			if (!IsFilePathInsideDirectory(fileName, RepositorySettings.ImagesFolder) || !IsImage(fileName))
			{
				throw new FaultException("Path '" + fileName + "' is incorrect.");
			}
			if (File.Exists(imgPath))
			{
				_log.Info("Uploading new version of image {0}", imgPath);
			}
			var size = StreamToFile(imgPath, fileStream);
			// Size is reported in whole kilobytes by integer division, for example 1500 bytes
			// shows as 1 KB.
			_log.Info("Image was successfully uploaded to Service Repository. {0}. Uploaded size: {1} KB", imgPath, size / 1024);
		}

		public ImageInfo[] GetImages(string folder, string searchPattern)
		{
			// A null or empty folder means the whole images folder and skips the check. Any other
			// value must resolve inside it.
			if (!string.IsNullOrEmpty(folder) && !IsFolderPathInsideDirectory(folder, RepositorySettings.ImagesFolder))
			{
				throw new ArgumentException("Path '" + folder + "' is incorrect.");
			}

			var imageFolderUri = new Uri(Path.GetFullPath(RepositorySettings.ImagesFolder));
			var folderPath = string.IsNullOrEmpty(folder) ? RepositorySettings.ImagesFolder : Path.Combine(RepositorySettings.ImagesFolder, folder);

			// The search descends into subfolders, and the search pattern's matches are filtered
			// again by IsImage.
			return Directory.GetFiles(folderPath, searchPattern, SearchOption.AllDirectories)
							.Where(IsImage)
							.Select(f =>
							{
								var info = new ImageInfo
								{
									RelativeUrl = imageFolderUri.MakeRelativeUri(new Uri(Path.GetFullPath(f))).ToString()
								};
								info.DownloadUrl = RepositorySettings.GetRepositoryImageUri(info.RelativeUrl);
								return info;
							})
							.ToArray();
		}

		public void SendFeedback(FeedbackInfo feedback)
		{
			// The client feedback is mapped onto the service-management contract under a fixed
			// application name. The screenshot and log are attached only when present, and the
			// result is sent through a REST call.
			var nscoreInfo = new Valnonex.Contracts.ServiceManagement.DataContracts.FeedbackInfo
			{
				Application = "WorkflowStudio",
				Context = feedback.Context,
				Rating = feedback.Rating,
				Description = feedback.Description
			};
			var files = new List<FileAttachmentInfo>();
			if (feedback.Screenshot != null)
			{
				files.Add(new FileAttachmentInfo
				{
					Name = "screenshot.jpeg",
					Format = FileAttachmentInfo.FileAttachmentInfoFormat.Binary,
					Data = feedback.Screenshot
				});
			}
			if (feedback.LogFile != null)
			{
				files.Add(new FileAttachmentInfo
				{
					Name = "WorkflowStudio.log",
					Format = FileAttachmentInfo.FileAttachmentInfoFormat.Binary,
					Data = feedback.LogFile
				});
			}

			nscoreInfo.Files = files.ToArray();

			GenericServiceFactory.ExecuteRest<IFeedbackService>(a => a.Send(nscoreInfo));
		}

		public bool FeedbackEnabled()
		{
			return false;
		}

		public Stream Export(Guid[] componentIds)
		{
			// These start empty so the catch and finally blocks can test them before the visitor
			// has set them.
			string outputFolder = string.Empty;
			string tempDataFile = string.Empty;
			try
			{
				var builder = ServiceLocator.Current.GetInstance<ExportRepositoryPackageBuilder>();
				// The builder gathers the requested components into a package, and the visitor
				// writes it out, reporting its working folder and final data file.
				var package = builder.Build(componentIds);

				var visitor = ServiceLocator.Current.GetInstance<ExportRepositoryPackageVisitor>();
				RepositoryPackageHelper.Accept(package, visitor);
				outputFolder = visitor.OutputFolder;
				tempDataFile = visitor.OutFile;


				// response
				return new TempFileStream(tempDataFile, FileMode.Open, FileAccess.Read);
			}
			catch (ComponentException cex)
			{
				// Both handlers log, remove the data file if one was produced, and rethrow as
				// PandoraException. A ComponentException passes on its Details, while any other
				// error passes on only its message.
				_log.Error("Export for '{0}' has failed {1}", string.Join("','", componentIds), cex);
				if (File.Exists(tempDataFile))
				{
					File.Delete(tempDataFile);
				}
				throw new PandoraException(cex.Details);
			}
			catch (Exception e)
			{
				_log.Error("Export for '{0}' has failed {1}", string.Join("','", componentIds), e);
				if (File.Exists(tempDataFile))
				{
					File.Delete(tempDataFile);
				}
				throw new PandoraException(e.Message);
			}
			finally
			{
				// The visitor's working folder is removed on every path, including the successful
				// return.
				if (!string.IsNullOrEmpty(outputFolder) && Directory.Exists(outputFolder))
				{
					Directory.Delete(outputFolder, true);
				}
			}
		}

		public RepositoryPackage ExportPreview(Guid[] componentIds)
		{
			string packageFolder = string.Empty;
			try
			{
				var builder = ServiceLocator.Current.GetInstance<ExportRepositoryPackageBuilder>();
				// Builds the same package as Export without writing it out. It blanks every XAML
				// body so the preview carries component data but not content. Only
				// ComponentException is translated, and other errors propagate unchanged.
				var package = builder.Build(componentIds);

				foreach (var xamlComponent in package.XamlComponents)
				{
					xamlComponent.Xaml = "";
				}
				return package;
			}
			catch (ComponentException cex)
			{
				throw new PandoraException(cex.Details);
			}
			finally
			{
				if (!string.IsNullOrEmpty(packageFolder) && Directory.Exists(packageFolder))
				{
					Directory.Delete(packageFolder, true);
				}
			}
		}

		public RepositoryPackage ImportPreview(Stream packageData)
		{
			// CreateDirectory does nothing when the inbox already exists. The upload is then
			// copied to a randomly named file there.
			Directory.CreateDirectory(RepositorySettings.ServiceRepositoryInBox);


			var tempPackageFile = Path.Combine(RepositorySettings.ServiceRepositoryInBox, Path.GetRandomFileName());

			var tempFolder = "";
			try
			{
				using (var packageOutput = File.Create(tempPackageFile))
				{
					packageData.CopyTo(packageOutput);
				}

				var builder = new ImportRepositoryPackageBuilder(tempPackageFile);
				// The unpack folder is read before Build, so the finally block can delete it even
				// if Build throws.
				tempFolder = builder.PackageFolder;
				var package = builder.Build();

				foreach (var xamlComponent in package.XamlComponents)
				{
					xamlComponent.Xaml = "";
				}
				return package;
			}
			catch (ComponentException cex)
			{
				throw new PandoraException(cex.Details);
			}
			catch (Exception e)
			{
				throw new PandoraException(e.Message);
			}
			finally
			{
				if (File.Exists(tempPackageFile))
				{
					File.Delete(tempPackageFile);
				}
				if (!string.IsNullOrEmpty(tempFolder) && Directory.Exists(tempFolder))
				{
					Directory.Delete(tempFolder, true);
				}
			}
		}

		/// <summary>
		/// Stages and unpacks the package as ImportPreview does, then applies it through the import
		/// visitor. Errors are logged and rethrown unchanged, and the staged file and unpack folder
		/// are deleted on every path.
		/// </summary>
		public void Import(bool release, Stream packageData)
		{
			Directory.CreateDirectory(RepositorySettings.ServiceRepositoryInBox);
			

			var tempPackageFile = Path.Combine(RepositorySettings.ServiceRepositoryInBox, Path.GetRandomFileName());
			_log.Debug("Import package started. Package data will be stored in {0}", tempPackageFile);
			var tempFolder = "";
			try
			{
				using (var packageOutput = File.Create(tempPackageFile))
				{
					packageData.CopyTo(packageOutput);
				}
				var builder = new ImportRepositoryPackageBuilder(tempPackageFile);
				var package = builder.Build();

				var importXamls = package.XamlComponents.Select(xaml=>xaml.Id).ToList();

				Dictionary<Guid, XamlComponentVersionInfo> xamlChangedVersions = null;

				IXamlComponentService xamlService = ServiceLocator.Current.GetInstance<IXamlComponentService>();

				if (release && importXamls.Count > 0)
				{
					// Records each imported component's latest version before the import.
					// Duplicate ids in the package would make ToDictionary throw.
					xamlChangedVersions = importXamls.ToDictionary(x => x, x => xamlService.GetLatestVersion(x));
				}

				

				var visitor = ServiceLocator.Current.GetInstance<ImportRepositoryPackageVisitor>();
				
				// The package folder is given to the visitor and remembered for cleanup in one
				// assignment.
				tempFolder = visitor.PackageFolder = builder.PackageFolder;
				_log.Debug("Processing import package: '{0}'", tempPackageFile);
				RepositoryPackageHelper.Accept(package, visitor);
				_log.Debug("Import package has been processed successfully: '{0}'", tempPackageFile);
				// After the import, a component is released when its latest version is new or
				// differs from the one recorded. For example, version 3 before and 4 after
				// releases 4, while 3 before and 3 after releases nothing. No version before but
				// one after also releases.
				if (xamlChangedVersions != null)
				{
					foreach (var importXaml in importXamls)
					{
						var xamlImportedVersion = xamlService.GetLatestVersion(importXaml);
						if (xamlImportedVersion != null && (xamlChangedVersions[importXaml] == null || xamlChangedVersions[importXaml].Version != xamlImportedVersion.Version))
						{
							xamlService.ReleaseVersion(importXaml, xamlImportedVersion.Id);
						}
					}
				}
			}
			catch(Exception ex)
			{
				_log.Error("Error occurred during import package processing: '{0}'", ex, tempPackageFile);
				// A bare throw keeps the original exception and stack trace for the caller.
				throw;
			}
			finally
			{
				if (File.Exists(tempPackageFile))
				{
					File.Delete(tempPackageFile);
				}
				if (!string.IsNullOrEmpty(tempFolder) && Directory.Exists(tempFolder))
				{
					Directory.Delete(tempFolder, true);
				}
			}
		}

		private static Stream AssemblyDownloadInternal(string assembliesFolder, string fileName)
		{
			var assemblyPath = Path.Combine(assembliesFolder, fileName);
			// A name outside the folder and a missing file both give the same localized "not
			// found" fault.
			if (!IsFilePathInsideDirectory(fileName, assembliesFolder) || !File.Exists(assemblyPath))
			{
				throw new FaultException(GetResourceString("AssemblyNotFoundInRepository", fileName));
			}
			return File.OpenRead(assemblyPath);
		}

		/// <summary>
		/// Names failing the containment check are dropped from the result, so it can be shorter
		/// than the input. Names that pass but have no file report DateTime.MaxValue as their
		/// change date.
		/// </summary>
		private static FileVersion[] GetFileVersionsForImages(IEnumerable<string> fileNames, string baseFolder)
		{
			return fileNames
				.Where(fileName => IsFilePathInsideDirectory(fileName, baseFolder))
				.Select(fileName =>
					new FileVersion
					{
						FileName = fileName,
						ChangeDate = File.Exists(Path.Combine(baseFolder, fileName)) ? File.GetLastWriteTimeUtc(Path.Combine(baseFolder, fileName)) : DateTime.MaxValue
					})
				.ToArray();
		}

		/// <summary>
		/// Each name resolves through GetFullAssemblyPath, and containment is checked against that
		/// resolved path's own folder rather than one fixed base.
		/// </summary>
		private FileVersion[] GetFileVersionsForAssemblies(IEnumerable<string> fileNames)
		{
			return fileNames
				.Where(fileName =>
					IsFilePathInsideDirectory(fileName, Path.GetDirectoryName(_repositorySettings.GetFullAssemblyPath(fileName))))
				.Select(fileName =>
					new FileVersion
					{
						FileName = fileName,
						ChangeDate = File.Exists(_repositorySettings.GetFullAssemblyPath(fileName)) ? File.GetLastWriteTimeUtc(_repositorySettings.GetFullAssemblyPath(fileName)) : DateTime.MaxValue
					})
				.ToArray();
		}

		/// <summary>
		/// Creates the parent folder if needed and lets FileHelper.CheckReadOnly inspect an
		/// existing file. It then truncates the file with FileMode.Create and copies in 32 KB
		/// chunks until Read returns 0. The return value is the total number of bytes written.
		/// </summary>
		private static int StreamToFile(string filePath, Stream fileStream)
		{
			if (!fileStream.CanRead)
			{
				throw new FaultException(GetResourceString("UploadingStreamIsEmpty"));
			}
			int length = 0;
			var dir = Path.GetDirectoryName(filePath);
			if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
			{
				Directory.CreateDirectory(dir);
			}
			if (File.Exists(filePath))
			{
				FileHelper.CheckReadOnly(filePath);
			}
			using (var file = new FileStream(filePath, FileMode.Create))
			{
				var buffer = new byte[32768];
				int bytesRead;
				do
				{
					bytesRead = fileStream.Read(buffer, 0, buffer.Length);
					length += bytesRead;
					// The final pass writes zero bytes, which leaves the file unchanged.
					file.Write(buffer, 0, bytesRead);
				} while (bytesRead > 0);
				return length;
			}
		}

		private static string GetResourceString(string key, params object[] args)
		{
			return LocalizationHelper.GetResourceString(typeof(RepositoryResourceService), key, args);
		}

		private static bool IsImage(string fileName)
		{
			// A null name becomes an empty extension, which matches no entry.
			var ext = Path.GetExtension(fileName ?? "").ToLower();
			return RecognizedImageExtensions.Any(e => e == ext);
		}

		private static bool IsFilePathInsideDirectory(string filePath, string directory)
		{
			// Only the folder part of filePath is checked. A bare file name has an empty folder
			// part and passes.
			return IsFolderPathInsideDirectory(Path.GetDirectoryName(filePath), directory);
		}

		/// <summary>
		/// First a text check on the relative path, then a full-path prefix test. Both sides get
		/// exactly one trailing separator, so "C:\repo\images2\" is not taken as inside
		/// "C:\repo\images\", while a folder "icons" becomes "C:\repo\images\icons\" and passes.
		/// </summary>
		private static bool IsFolderPathInsideDirectory(string folderPath, string directory)
		{
			if (!IsPathSafe(folderPath))
			{
				return false;
			}
			directory = Path.GetFullPath(directory);
			folderPath = Path.GetFullPath(Path.Combine(directory, folderPath));
			return (folderPath.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar).StartsWith(directory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar);
		}

		private static bool IsPathSafe(string path)
		{
			// Rejects rooted paths and ".." segments at the start or between separators, in either
			// slash style. A bare ".." passes this text check, but it resolves to the parent
			// folder and then fails the prefix test.
			return (!Path.IsPathRooted(path)) && !path.StartsWith(@"..\") && !path.Contains(@"\..\") && !path.StartsWith("../") && !path.Contains("/../") && !path.Contains(@"/..\") && !path.Contains(@"\../");
		}
	}
}
