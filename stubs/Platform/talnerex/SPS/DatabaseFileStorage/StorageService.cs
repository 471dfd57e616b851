// Stand-in for the application platform: the legacy database file storage, over the platform file table DWPFileInfo.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Stubs.Data;

namespace talnerex.SPS.DatabaseFileStorage
{
    /// <summary>
    /// A folder is "OBJ:{object ID},{type ID}" (optionally ",{bind attribute}"): the DWPFileInfo rows of the object
    /// (ObjectId, ObjectTypeId). Copying adds rows for the target object that point at the same stored files (FileId).
    /// </summary>
    public class StorageService
    {
        public static string GetFolderName(Guid typeId, Guid objectId) => $"OBJ:{objectId},{typeId}";

        public List<DatabaseFile> ListFiles(string folderName) => ListFiles(folderName, null);

        public List<DatabaseFile> ListFiles(string filter, string nameFilter)
        {
            if (!SqlDb.TableExists("DWPFileInfo")) return new List<DatabaseFile>();
            var (objectId, typeId, bind) = Parse(filter);
            var p = new Dictionary<string, object> { { "@obj", objectId }, { "@type", typeId }, { "@bind", bind }, { "@name", nameFilter } };
            return SqlDb.Query("SELECT FileId, Name, Size, BindAttribute FROM DWPFileInfo WHERE ObjectId = @obj AND (ObjectTypeId = @type OR ObjectTypeId IS NULL)"
                    + (bind == null ? "" : " AND BindAttribute = @bind") + (nameFilter == null ? "" : " AND Name LIKE @name") + " ORDER BY Name", p)
                .Rows.Cast<DataRow>()
                .Select(r => new DatabaseFile
                {
                    FileGuid = r["FileId"] is Guid id ? id : Guid.Empty,
                    Name = r["Name"] as string,
                    Size = r["Size"] is DBNull ? 0 : Convert.ToInt64(r["Size"]),
                    BindAttribute = r["BindAttribute"] as string
                })
                .ToList();
        }

        public void CopyAttachments(string targetFolderName, CopyAttachmentSource[] sources)
        {
            if (!SqlDb.TableExists("DWPFileInfo")) return;
            var (objectId, typeId, _) = Parse(targetFolderName);
            foreach (CopyAttachmentSource source in sources)
            {
                var (sourceObject, sourceType, _) = Parse(source.FolderName);
                foreach (DataRow row in SqlDb.Query("SELECT FileId, Name, Size FROM DWPFileInfo WHERE ObjectId = @obj AND (ObjectTypeId = @type OR ObjectTypeId IS NULL)",
                    new Dictionary<string, object> { { "@obj", sourceObject }, { "@type", sourceType } }).Rows)
                {
                    SqlDb.Execute("INSERT INTO DWPFileInfo (ID, Name, FileId, ObjectId, ObjectTypeId, Size, UpdatedOn) VALUES (@id, @name, @file, @obj, @type, @size, @date)",
                        new Dictionary<string, object>
                        {
                            { "@id", Guid.NewGuid() }, { "@name", row["Name"] }, { "@file", row["FileId"] }, { "@obj", objectId }, { "@type", typeId },
                            { "@size", row["Size"] }, { "@date", DateTime.UtcNow }
                        });
                }
            }
        }

        private static (Guid objectId, Guid typeId, string bind) Parse(string folder)
        {
            if (folder == null || !folder.StartsWith("OBJ:", StringComparison.OrdinalIgnoreCase)) throw new ArgumentException("Not a storage folder: " + folder, nameof(folder));
            string[] parts = folder.Substring(4).Split(',');
            return (Guid.Parse(parts[0]), parts.Length > 1 ? Guid.Parse(parts[1]) : Guid.Empty, parts.Length > 2 ? parts[2] : null);
        }
    }
}
