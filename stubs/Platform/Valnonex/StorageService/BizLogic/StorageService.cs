// Stand-in for the application platform: the storage service, keeping files in a folder under ApplicationBasePath.
using System;
using System.IO;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using Newtonsoft.Json;
using Stubs.Data;
using Valnonex.StorageService.Contracts;
using Valnonex.StorageService.Contracts.DataContracts;

namespace Valnonex.StorageService.BizLogic
{
    /// <summary>
    /// One local provider: {ApplicationBasePath}/storage/{FileId}.bin with its description in {FileId}.json.
    /// When the database has the platform's file table DWPFileInfo, an upload adds its row (Uploaded 0; the
    /// caller marks it) and a deletion removes the rows of the file.
    /// </summary>
    public class StorageService : IStorageService
    {
        /// <summary>The ID of the local file-system provider and of its one storage.</summary>
        public static readonly Guid LocalProviderId = new Guid("5f0c3a2e-7d41-4b8e-9a53-0c1d2e3f4a51");

        public string Folder
        {
            get
            {
                string folder = Path.Combine(talnerex.SPS.Config.Provider.Instance.ApplicationBasePath, "storage");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        public ProviderInfo GetProvider(Guid typeId, string storageName = null)
            => new ProviderInfo { ProviderId = LocalProviderId, StorageId = LocalProviderId, Name = storageName ?? "Local" };

        public void Upload(StorageFileInfo info, Stream content)
        {
            if (info == null) throw new ArgumentNullException(nameof(info));
            if (info.FileId == Guid.Empty) throw new ArgumentException("The file has no FileId.", nameof(info));
            using (var file = File.Create(Path.Combine(Folder, info.FileId + ".bin")))
                content?.CopyTo(file);
            info.Size = new FileInfo(Path.Combine(Folder, info.FileId + ".bin")).Length;
            File.WriteAllText(Path.Combine(Folder, info.FileId + ".json"), JsonConvert.SerializeObject(info));
            if (SqlDb.TableExists("DWPFileInfo"))
                SqlDb.Execute("INSERT INTO DWPFileInfo (ID, Name, Comment, FileId, ObjectId, ObjectTypeId, Size, Storage, Thumbnail, UniqueFileId, UpdatedBy, UpdatedOn, Uploaded) "
                    + "VALUES (@id, @name, @comment, @fileId, @objectId, @typeId, @size, @storage, @thumbnail, @uniqueFileId, @updatedBy, @updatedOn, 0)",
                    new Dictionary<string, object>
                    {
                        { "@id", Guid.NewGuid() }, { "@name", info.Name }, { "@comment", info.Comment }, { "@fileId", info.FileId },
                        { "@objectId", info.ObjectId }, { "@typeId", info.TypeId }, { "@size", info.Size }, { "@storage", info.StorageId },
                        { "@thumbnail", info.Thumbnail }, { "@uniqueFileId", info.UniqueFileId }, { "@updatedBy", info.UpdatedBy },
                        { "@updatedOn", info.UpdatedOn ?? DateTime.UtcNow }
                    });
        }

        public Stream DownloadSelected(Guid[] fileIds, out string name)
        {
            if (fileIds == null || fileIds.Length == 0) throw new ArgumentException("No file selected.", nameof(fileIds));
            if (fileIds.Length == 1)
            {
                name = Describe(fileIds[0]).Name;
                return new MemoryStream(File.ReadAllBytes(Content(fileIds[0])));
            }
            var archive = new MemoryStream();
            using (var zip = new ZipArchive(archive, ZipArchiveMode.Create, true))
                foreach (Guid id in fileIds)
                    using (var entry = zip.CreateEntry(Describe(id).Name ?? id.ToString()).Open())
                    using (var file = File.OpenRead(Content(id)))
                        file.CopyTo(entry);
            archive.Position = 0;
            name = "files.zip";
            return archive;
        }

        public void DeleteFile(Guid fileId)
        {
            File.Delete(Content(fileId));
            File.Delete(Path.Combine(Folder, fileId + ".json"));
            if (SqlDb.TableExists("DWPFileInfo"))
                SqlDb.Execute("DELETE FROM DWPFileInfo WHERE FileId = @fileId", new Dictionary<string, object> { { "@fileId", fileId } });
        }

        public StorageFileInfo[] GetFiles(Guid objectId, string filter) =>
            Directory.GetFiles(Folder, "*.json")
                .Select(p => JsonConvert.DeserializeObject<StorageFileInfo>(File.ReadAllText(p)))
                .Where(i => i.ObjectId == objectId && (string.IsNullOrEmpty(filter) || (i.Name ?? "").IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0))
                .ToArray();

        public StorageFileInfo[] GetFiles(Guid[] fileIds) =>
            (fileIds ?? new Guid[0]).Select(id => { Content(id); return Describe(id); }).ToArray();

        public void FinishUploading(Guid uniqueFileId)
        {
            if (SqlDb.TableExists("DWPFileInfo"))
                SqlDb.Execute("UPDATE DWPFileInfo SET Uploaded = 1 WHERE UniqueFileId = @uniqueFileId", new Dictionary<string, object> { { "@uniqueFileId", uniqueFileId } });
        }

        public void SaveFileInfo(StorageFileInfo info)
        {
            if (info == null) throw new ArgumentNullException(nameof(info));
            if (info.FileId == Guid.Empty) info.FileId = Guid.NewGuid();
            File.WriteAllText(Path.Combine(Folder, info.FileId + ".json"), JsonConvert.SerializeObject(info));
        }

        private string Content(Guid fileId)
        {
            string path = Path.Combine(Folder, fileId + ".bin");
            if (!File.Exists(path)) throw new FileNotFoundException("The storage holds no file " + fileId, path);
            return path;
        }

        private StorageFileInfo Describe(Guid fileId)
        {
            string path = Path.Combine(Folder, fileId + ".json");
            return File.Exists(path) ? JsonConvert.DeserializeObject<StorageFileInfo>(File.ReadAllText(path)) : new StorageFileInfo { FileId = fileId };
        }
    }
}
