using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using talnerex.SPS.Config;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Schema;
using talnerex.SPS.Instrumentation;
#if !EXCLUDE_BIZLOGIC
using talnerex.SPS.Security;
using Valnonex.Hosting;
using Valnonex.StorageService.BizLogic;
#endif

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Stellt standardisierte Funktionen und Helfer zur Arbeite mit der Datenschicht bereit.
    /// </summary>
    public static partial class DataLayerUtils
    {
        #region Storage

        #region Members

        private static bool? _newStorageMechanism;

        /// <summary>
        /// Gets a value indicating whether this environment is using the new storage mechanism introduced with MIVIZA 11.0.2 or not.
        /// </summary>
        /// <value>
        /// <c>true</c> if the new storage mechanism is active; otherwise, <c>false</c>.
        /// </value>
        public static bool NewStorageMechanism
        {
            get
            {
                return (_newStorageMechanism ?? (_newStorageMechanism = SPSDataEngineSchemaReader.ClassExists("DWPFileInfo"))).Value;
            }
        }

        /// <summary>
        /// Gets the file identifier field name.
        /// </summary>
        /// <value>
        /// The file identifier field name with 'FileId' for the new storage mechanism, or 'FileGuid' for the old storage mechanism.
        /// </value>
        public static string FileIdField
        {
            get
            {
                return NewStorageMechanism ? "FileId" : "FileGuid";
            }
        }

        /// <summary>
        /// Gets the storage logger.
        /// </summary>
        private static ILogger _storageLogger
        {
            get
            {
                return StorageFileLogger ?? LoggerSingleton.CoreLogger;
            }
        }

        #endregion

        #region Listing / Loading

        /// <summary>
        /// Loads <see cref="MplStorageFileInfo"/> objects that correspond <paramref name="loading"/> and the specified <paramref name="fileName"/> and <paramref name="ids"/>.
        /// </summary>
        /// <param name="loading">Specifies how the file should be loaded.</param>
        /// <param name="fileName">Name of the file to load.</param>
        /// <param name="ids">An array of guids that specifies how the files are loaded. (dependent on the <see cref="LoadingBy"/>)</param>
        /// <returns>A <see cref="List{MplStorageFileInfo}"/> that contains the loaded <see cref="MplStorageFileInfo"/> objects.</returns>
        public static List<MplStorageFileInfo> LoadDwpFileInfos(LoadingBy loading, string fileName, params Guid[] ids)
        {
            return LoadDwpFileInfos(loading, fileName, null, ids);
        }

        /// <summary>
        /// Loads <see cref="MplStorageFileInfo"/> objects that correspond <paramref name="loading"/> and the specified <paramref name="fileName"/>, <paramref name="whereClause"/> and <paramref name="ids"/>.
        /// </summary>
        /// <param name="loading">Specifies how the files should be loaded.</param>
        /// <param name="fileName">Name of the file to load.</param>
        /// <param name="whereClause">Advanced where clause for additional selection.</param>
        /// <param name="ids">An array of IDs that specifies how the files are loaded. (dependent on the <see cref="LoadingBy"/>)</param>
        /// <returns>A <see cref="List{MplStorageFileInfo}"/> that contains the loaded <see cref="MplStorageFileInfo"/> objects.</returns>
        public static List<MplStorageFileInfo> LoadDwpFileInfos(LoadingBy loading, string fileName, string whereClause, params Guid[] ids)
        {
            var infos = new List<MplStorageFileInfo>();

            if ((loading == default(LoadingBy) && string.IsNullOrWhiteSpace(fileName) && string.IsNullOrWhiteSpace(whereClause)))
            {
                _storageLogger?.Error("CUST-Utility: Loading DwpFileInfos failed. Insufficient search criteria");
                return infos;
            }

            try
            {
                var clauseList = new List<string>();

                switch (loading)
                {
                    case LoadingBy.FileGuid:
                        clauseList.Add("FileId IN (" + ids.JoinQuoted(",") + ")");
                        break;
                    case LoadingBy.UniqueFileId:
                        clauseList.Add("UniqueFileId IN (" + ids.JoinQuoted(",") + ")");
                        break;
                    case LoadingBy.ObjectId:
                        clauseList.Add("ObjectId IN (" + ids.JoinQuoted(",") + ")");
                        break;
                }

                if (!string.IsNullOrWhiteSpace(fileName))
                {
                    clauseList.Add("[Name] = '" + fileName.Replace("'", "''") + "'");
                }

                if (!string.IsNullOrWhiteSpace(whereClause))
                {
                    clauseList.Add(whereClause);
                }

                if ((loading != default(LoadingBy) && ids.Length < 1) || clauseList.Count < 1) return infos;

                var dataTable = FragmentRequestBase.SimpleLoad(
                    SPSDataEngineSchemaReader.ClassGetIDFromName("DWPFileInfo"),
                    "ID,FileId,UniqueFileId,ObjectTypeId,ObjectId,Name,Comment,Thumbnail,UpdatedBy,UpdatedOn,BindAttribute,Storage,Size",
                    string.Join(" AND ", clauseList));

                foreach (DataRow dataRow in dataTable.Rows)
                {
                    var data = new MplStorageFileData
                    {
                        FragmentID = dataRow.GetGuid("ID"),
                        BindAttribute = dataRow.GetString("BindAttribute").EmptyToNull(),
                        Comment = dataRow.GetString("Comment"),
                        FileGuid = dataRow.GetGuid("FileId"),
                        Name = dataRow.GetString("Name"),
                        ObjectID = dataRow.GetGuid("ObjectId"),
                        TypeID = dataRow.GetGuid("ObjectTypeId"),
                        StorageID = dataRow.GetNGuid("Storage"),
                        Thumbnail = dataRow.GetString("Thumbnail"),
                        UniqueFileID = dataRow.GetGuid("UniqueFileId"),
                        UploadedBy = dataRow.GetString("UpdatedBy"),
                        UploadedOn = dataRow.GetNDateTime("UpdatedOn"),
                        Size = dataRow.GetLong("Size"),
                        Folder = "OBJ:" + dataRow.GetGuid("ObjectId") + "," + dataRow.GetGuid("ObjectTypeId")
                    };
                    infos.Add(data);
                }
            }
            catch (Exception exception)
            {
                _storageLogger?.Error("CUST-Utility: Loading DwpFileInfos failed.", exception);
            }

            return infos;
        }

        /// <summary>
        /// Loads <see cref="MplStorageFileData"/> objects that correspond <paramref name="loading"/> and the specified <paramref name="fileName"/> and <paramref name="ids"/>.
        /// </summary>
        /// <param name="loading">Specifies how the file should be loaded.</param>
        /// <param name="fileName">Name of the file to load.</param>
        /// <param name="ids">An array of guids that specifies how the files are loaded. (dependent on the <see cref="LoadingBy"/>)</param>
        /// <returns>A <see cref="List{MplStorageFileData}"/> that contains the loaded <see cref="MplStorageFileData"/> objects.</returns>
        public static List<MplStorageFileData> LoadDwpFileData(LoadingBy loading, string fileName, params Guid[] ids)
        {
            return LoadDwpFileData(loading, fileName, null, ids);
        }

        /// <summary>
        /// Loads <see cref="MplStorageFileData"/> objects that correspond <paramref name="loading"/> and the specified <paramref name="fileName"/>, <paramref name="whereClause"/> and <paramref name="ids"/>.
        /// </summary>
        /// <param name="loading">Specifies how the files should be loaded.</param>
        /// <param name="fileName">Name of the file to load.</param>
        /// <param name="whereClause">Advanced where clause for additional selection.</param>
        /// <param name="ids">An array of IDs that specifies how the files are loaded. (dependent on the <see cref="LoadingBy"/>)</param>
        /// <returns>A <see cref="List{MplStorageFileData}"/> that contains the loaded <see cref="MplStorageFileData"/> objects.</returns>
        public static List<MplStorageFileData> LoadDwpFileData(LoadingBy loading, string fileName, string whereClause, params Guid[] ids)
        {
            var infos = LoadDwpFileInfos(loading, fileName, whereClause, ids).ToList();

            return LoadDwpFileData(infos);
        }

        /// <summary>
        /// Loads <see cref="MplStorageFileData"/> objects that correspond to the specified <paramref name="infos"/>.
        /// </summary>
        /// <param name="infos">The infos that specify the files that should be loaded.</param>
        /// <returns>A <see cref="List{MplStorageFileData}"/> that contains the loaded <see cref="MplStorageFileData"/> objects.</returns>
        public static List<MplStorageFileData> LoadDwpFileData(List<MplStorageFileInfo> infos)
        {
            var data = new List<MplStorageFileData>();

            foreach (MplStorageFileInfo info in infos)
            {
                data.Add(info.ToData());
            }

            var groups = new SortedList<Guid, List<MplStorageFileData>>();

            foreach (MplStorageFileData fileData in data)
            {
                List<MplStorageFileData> files;

                if (!groups.TryGetValue(fileData.UniqueFileID, out files))
                {
                    files = new List<MplStorageFileData>();
                    groups[fileData.UniqueFileID] = files;
                }

                files.Add(fileData);
            }

            foreach (KeyValuePair<Guid, List<MplStorageFileData>> group in groups)
            {
                try
                {
                    string name;
                    group.Value[0].Data = HostingUtils.LocalStorageService.DownloadSelected(new[] {group.Key}, out name).ToByteArray();

                    if (group.Value.Count > 1)
                    {
                        for (int i = 1; i < group.Value.Count; i++)
                        {
                            group.Value[i].Data = group.Value[0].Data;
                        }
                    }
                }
                catch (Exception exception)
                {
                    group.Value[0].LoadingMessage = "CUST-Utility: Download DwpFileInfo binary data failed. " + exception.Message;
                    group.Value[0].LoadingException = exception;
                    _storageLogger?.Error("CUST-Utility: Download DwpFileInfo binary data failed.", exception);
                }
            }

            return data;
        }

        /// <summary>
        /// Loads the <see cref="MplStorageFileData"/> for the specified <paramref name="info"/>.
        /// </summary>
        /// <param name="info">The info that specifies the file that should be loaded.</param>
        /// <returns>A <see cref="List{MplStorageFileData}"/> that contains the loaded <see cref="MplStorageFileData"/> objects.</returns>
        public static List<MplStorageFileData> LoadDwpFileData(MplStorageFileInfo info)
        {
            MplStorageFileData data = info.ToData();

            try
            {
                if (HostingUtils.LocalStorageService is StorageService.BizLogic.StorageService storageService)
                {
                    string name;
                    var stream = storageService.DownloadSelected(new[] {data.FileGuid}, out name);
                    data.Data = stream?.ToByteArray();
                }
                else
                {
                    string name;
                    var stream = HostingUtils.LocalStorageService.DownloadSelected(new[] {data.FileGuid}, out name);
                    data.Data = stream?.ToByteArray();
                }

                if (data.Data == null)
                {
                    data.LoadingMessage = "CUST-Utility: Download DwpFileInfo binary data failed. The return stream is NULL.";
                    _storageLogger?.Warning(data.LoadingMessage);
                }
            }
            catch (Exception exception)
            {
                _storageLogger?.Error("CUST-Utility: Download DwpFileInfo binary data failed.", exception);
            }

            return data.ToNewList();
        }

        /// <summary>
        /// Loads the <see cref="MplStorageFileInfo"/> objects that correspond <paramref name="loading"/> and the specified <paramref name="fileName"/> and <paramref name="ids"/>.
        /// </summary>
        /// <param name="loading">Specifies how the file should be loaded.</param>
        /// <param name="fileName">Name of the file to load.</param>
        /// <param name="loadData">If set to <c>true</c> the <see cref="MplStorageFileInfo.Data"/> will also be loaded from the database.</param>
        /// <param name="databaseConnectionString">The database connection string.</param>
        /// <param name="ids">An array of guids that specifies how the files are loaded. (dependent on the <see cref="LoadingBy"/>)</param>
        /// <returns>A <see cref="List{MplStorageFileInfo}"/> that contains the loaded <see cref="MplStorageFileInfo"/> objects.</returns>
        public static List<MplStorageFileInfo> LoadOldFileInfos(LoadingBy loading, string fileName, bool loadData, string databaseConnectionString, params Guid[] ids)
        {
            var infos = new List<MplStorageFileInfo>();
            var clauseList = new List<string>();

            switch (loading)
            {
                case LoadingBy.FileGuid:
                case LoadingBy.UniqueFileId:
                    clauseList.Add("FileGuid IN (" + ids.JoinQuoted(",") + ")");
                    break;
                case LoadingBy.ObjectId:
                    clauseList.Add("CONVERT(UNIQUEIDENTIFIER,SUBSTRING(f.[Folder],05,36)) IN (" + ids.JoinQuoted(",") + ")");
                    break;
            }

            if (!string.IsNullOrWhiteSpace(fileName))
            {
                clauseList.Add("[Name] = '" + fileName.Replace("'", "''") + "'");
            }

            if (ids.Length < 1 || clauseList.Count < 1) return infos;

            var results = LoadRemoteSqlTable(databaseConnectionString, 30,
                                             "SELECT f.[Name],f.[Comment],f.[Folder],f.[UploadedBy],f.[UploadedOn],f.[ID] AS [FileID],f.[FileGuid],f.[Thumbnail],DATALENGTH(f.[Data]) AS [Size],"
                                             + (loadData ? "[Data]," : "")
                                             + "CONVERT(UNIQUEIDENTIFIER,SUBSTRING(f.[Folder],05,36)) AS [ObjectID],CONVERT(UNIQUEIDENTIFIER,SUBSTRING(f.[Folder],42,36)) AS [TypeID] FROM [Files] AS f WHERE "
                                             + string.Join(" AND ", clauseList));

            if (results.Ok && results.Data != null)
            {
                foreach (DataRow dataRow in results.Data.Rows)
                {
                    var data = new MplStorageFileData
                    {
                        FileID = dataRow.GetInteger("FileID"),
                        FileGuid = dataRow.GetGuid("FileGuid"),
                        UniqueFileID = dataRow.GetGuid("FileGuid"),
                        Folder = dataRow.GetString("Folder"),
                        TypeID = dataRow.GetNGuid("TypeID"),
                        ObjectID = dataRow.GetNGuid("ObjectID"),
                        Name = dataRow.GetString("Name"),
                        Comment = dataRow.GetString("Comment"),
                        Thumbnail = dataRow.GetString("Thumbnail"),
                        UploadedBy = dataRow.GetString("UploadedBy"),
                        UploadedOn = dataRow.GetNDateTime("UploadedOn"),
                        Size = dataRow.GetLong("Size"),
                    };

                    if (results.Data.Columns.Contains("Data"))
                        data.Data = dataRow.IsNull("Data") ? null : (byte[])dataRow["Data"];

                    infos.Add(data);
                }
            }

            return infos;
        }

        /// <summary>
        /// Loads the <see cref="MplStorageFileInfo"/> objects that correspond to the file <paramref name="ids"/>.
        /// </summary>
        /// <param name="loading">Specifies how the file should be loaded.</param>
        /// <param name="databaseConnectionString">The database connection string.</param>
        /// <param name="ids">An array of file IDs.</param>
        /// <returns>A <see cref="List{MplStorageFileInfo}"/> that contains the loaded <see cref="MplStorageFileInfo"/> objects.</returns>
        public static List<MplStorageFileInfo> LoadOldFileInfos(LoadingBy loading, string databaseConnectionString, params int[] ids)
        {
            var infos = new List<MplStorageFileInfo>();

            var clause = "[ID] IN (" + ids.Join(",") + ")";

            if (string.IsNullOrWhiteSpace(clause) || ids.Length < 1) return infos;

            var results = LoadRemoteSqlTable(databaseConnectionString, 30, "SELECT f.[Name],f.[Comment],f.[Folder],f.[UploadedBy],f.[UploadedOn],f.[ID] AS [FileID],f.[FileGuid],f.[Thumbnail],DATALENGTH(f.[Data]) AS [Size],CONVERT(UNIQUEIDENTIFIER,SUBSTRING(f.[Folder],05,36)) AS [ObjectID],CONVERT(UNIQUEIDENTIFIER,SUBSTRING(f.[Folder],42,36)) AS [TypeID] FROM [Files] AS f WHERE " + clause);

            if (results.Ok && results.Data != null)
            {
                foreach (DataRow dataRow in results.Data.Rows)
                {
                    var data = new MplStorageFileData
                    {
                        FileID = dataRow.GetInteger("FileID"),
                        FileGuid = dataRow.GetGuid("FileGuid"),
                        UniqueFileID = dataRow.GetGuid("FileGuid"),
                        Folder = dataRow.GetString("Folder"),
                        TypeID = dataRow.GetNGuid("TypeID"),
                        ObjectID = dataRow.GetNGuid("ObjectID"),
                        Name = dataRow.GetString("Name"),
                        Comment = dataRow.GetString("Comment"),
                        Thumbnail = dataRow.GetString("Thumbnail"),
                        UploadedBy = dataRow.GetString("UploadedBy"),
                        UploadedOn = dataRow.GetNDateTime("UploadedOn"),
                        Size = dataRow.GetLong("Size"),
                    };

                    infos.Add(data);
                }
            }

            return infos;
        }

        /// <summary>
        /// Loads <see cref="MplStorageFileData"/> objects that correspond with <paramref name="loading"/> and <paramref name="fileName"/> and <paramref name="ids"/>.
        /// </summary>
        /// <param name="loading">Specifies how the file should be loaded.</param>
        /// <param name="fileName">Name of the file to load.</param>
        /// <param name="databaseConnectionString">The database connection string.</param>
        /// <param name="ids">An array of guids that specifies how the files are loaded. (dependent on the <see cref="LoadingBy"/>)</param>
        /// <returns>A <see cref="List{MplStorageFileData}"/> that contains the loaded <see cref="MplStorageFileData"/> objects.</returns>
        private static List<MplStorageFileData> LoadOldFileData(LoadingBy loading, string fileName, string databaseConnectionString, params Guid[] ids)
        {
            var data = new List<MplStorageFileData>();
            var clauseList = new List<string>();

            switch (loading)
            {
                case LoadingBy.FileGuid:
                case LoadingBy.UniqueFileId:
                    clauseList.Add("FileGuid IN (" + ids.JoinQuoted(",") + ")");
                    break;
                case LoadingBy.ObjectId:
                    clauseList.Add("CONVERT(UNIQUEIDENTIFIER,SUBSTRING(f.[Folder],05,36)) IN (" + ids.JoinQuoted(",") + ")");
                    break;
            }

            if (!string.IsNullOrWhiteSpace(fileName))
            {
                clauseList.Add("[Name] = '" + fileName.Replace("'", "''") + "'");
            }

            if (ids.Length < 1 || clauseList.Count < 1) return data;

            var results = LoadRemoteSqlTable(databaseConnectionString, 30,
                                             "SELECT f.[Name],f.[Comment],f.[Folder],f.[UploadedBy],f.[UploadedOn],f.[ID] AS [FileID],f.[FileGuid],f.[Thumbnail],DATALENGTH(f.[Data]) AS [Size],f.[Data],CONVERT(UNIQUEIDENTIFIER,SUBSTRING(f.[Folder],05,36)) AS [ObjectID],CONVERT(UNIQUEIDENTIFIER,SUBSTRING(f.[Folder],42,36)) AS [TypeID] FROM [Files] AS f WHERE " + string.Join(" AND ", clauseList));

            if (results.Ok && results.Data != null)
            {
                foreach (DataRow dataRow in results.Data.Rows)
                {
                    MplStorageFileData fileData = new MplStorageFileData
                    {
                        FragmentID = dataRow.GetGuid("FileGuid"),
                        FileID = dataRow.GetInteger("FileID"),
                        FileGuid = dataRow.GetGuid("FileGuid"),
                        UniqueFileID = dataRow.GetGuid("FileGuid"),
                        Folder = dataRow.GetString("Folder"),
                        TypeID = dataRow.GetNGuid("TypeID"),
                        ObjectID = dataRow.GetNGuid("ObjectID"),
                        Name = dataRow.GetString("Name"),
                        Comment = dataRow.GetString("Comment"),
                        Thumbnail = dataRow.GetString("Thumbnail"),
                        UploadedBy = dataRow.GetString("UploadedBy"),
                        UploadedOn = dataRow.GetNDateTime("UploadedOn"),
                        Size = dataRow.GetLong("Size"),
                        Data = dataRow.IsNull("Data") ? new byte[] {} : (byte[])dataRow["Data"],
                    };
                    data.Add(fileData);
                }
            }

            return data;
        }

        #endregion

        #region Storage

        /// <summary>
        /// Stores all attachments for the bundle <paramref name="objectId"/> to a specified folder.
        /// </summary>
        /// <param name="databaseConnectionString">The database connection string.</param>
        /// <param name="objectId">The bundle ID.</param>
        /// <param name="attachmentsDestinationFolder">The attachments destination folder.</param>
        /// <returns>A <see cref="GenericResult{TypeArg1, TypeArg2}"/> that contains the number of attachments that were found and the number of file saved successfuly.</returns>
        public static GenericResult<int, int> StoreAttachmentsToFolder(string databaseConnectionString, Guid objectId, string attachmentsDestinationFolder)
        {
            if (NewStorageMechanism)
            {
                return new GenericResult<int, int>(new InvalidDataException(),
                    "Handling Files via DWPFileInfo is not supported. Please update to 11.0.2 or higher");
            }

            try
            {
                int fileByteSavedCount = 0;
                var files = ListStorageFiles(databaseConnectionString, objectId);

                if (files.Ok)
                {
                    Array.Sort(files.Data, (a, b) => Nullable.Compare(a.UploadedOn, b.UploadedOn));

                    HashSet<string> fileNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                    foreach (MplStorageFileInfo storageFileInfo in files.Data)
                    {
                        GenericResult<MplStorageFileData> fileData = GetStorageFileData(databaseConnectionString, storageFileInfo.FileID);

                        if (fileData.Ok)
                        {
                            int fileCounter = 1;

                            string baseName = Path.GetFileName(fileData.Data.Name);
                            string filename = baseName;
                            string filenameOnly = Path.GetFileNameWithoutExtension(baseName);
                            string fileext = Path.GetExtension(baseName);

                            while (fileNames.Contains(filename))
                            {
                                filename = filenameOnly + "_" + (++fileCounter) + fileext;
                            }

                            fileNames.Add(filename);

                            File.WriteAllBytes(Path.Combine(attachmentsDestinationFolder, filename), fileData.Data.Data);

                            fileByteSavedCount++;
                        }
                    }
                }

                return new GenericResult<int, int>(files.Data.Length, fileByteSavedCount);
            }
            catch (Exception exception)
            {
                return new GenericResult<int, int>(exception, "The files for Object with ID '" + objectId + "' could not be saved.");
            }
        }

        /// <summary>
        /// Makes the storage folder for the specified object.
        /// </summary>
        /// <param name="typeId">The type identifier.</param>
        /// <param name="objectId">The object identifier.</param>
        /// <returns>The storage folder for the object.</returns>
        public static string MakeStorageFolder(Guid? typeId, Guid objectId)
        {
            if (!typeId.HasValue || typeId.Value == Guid.Empty)
            {
                DataTable result = FragmentRequestBase.SimpleLoad(
                    SPSDataEngineSchemaReader.ClassGetIDFromName("SPSCommonClassBase"),
                    "[TypeID]",
                    $"[UsedInType] = '{objectId}'");

                foreach (DataRow dataRow in result.Rows)
                {
                    typeId = dataRow.GetNGuid("TypeID");
                    break;
                }
            }

            return typeId == null ? null : "OBJ:" + objectId + "," + typeId;
        }

        /// <summary>
        /// Stores the byte data under the specified file name and object reference (<paramref name="typeId"/>, <paramref name="objectId"/>).
        /// </summary>
        /// <param name="databaseConnectionString">The database connection string.</param>
        /// <param name="typeId">The type id to reference.</param>
        /// <param name="objectId">The object id to reference.</param>
        /// <param name="name">The name of the file.</param>
        /// <param name="comment">The comment of the file.</param>
        /// <param name="uploadedBy">Optional. The user name the that uploaded the file.</param>
        /// <param name="timeout">The timeout to use. Use '-1' for default.</param>
        /// <param name="data">The data to store in the file storage.</param>
        public static GenericResult<Guid?> StoreFile(string databaseConnectionString, Guid? typeId, Guid? objectId, string name, string comment, string uploadedBy, int timeout, byte[] data)
        {
            return StoreFile(databaseConnectionString, typeId, objectId, name, comment, uploadedBy, null, timeout, data);
        }

        /// <summary>
        /// Stores the byte data under the specified file name and object reference (<paramref name="typeId"/>, <paramref name="objectId"/>).
        /// </summary>
        /// <param name="databaseConnectionString">The database connection string.</param>
        /// <param name="typeId">The type id to reference.</param>
        /// <param name="objectId">The object id to reference.</param>
        /// <param name="name">The name of the file.</param>
        /// <param name="comment">The comment of the file.</param>
        /// <param name="uploadedBy">Optional. The user name the that uploaded the file.</param>
        /// <param name="thumbnail">Optional. The thumbnail of the file.</param>
        /// <param name="timeout">The timeout to use. Use '-1' for default.</param>
        /// <param name="data">The data to store in the file storage.</param>
        public static GenericResult<Guid?> StoreFile(string databaseConnectionString, Guid? typeId, Guid? objectId, string name, string comment, string uploadedBy, string thumbnail, int timeout, byte[] data)
        {
            if (NewStorageMechanism)
            {
                return new GenericResult<Guid?>(new InvalidDataException(),
                    "Handling Files via DWPFileInfo is not supported. Please update to 11.0.2 or higher");
            }

            try
            {
                using (MemoryStream stream = new MemoryStream(data))
                {
                    return StoreFile(databaseConnectionString, typeId, objectId, name, comment, uploadedBy, thumbnail, timeout, stream);
                }
            }
            catch (Exception exception)
            {
                _storageLogger?.Error("CUST-Utility: File '" + name + "' could not be stored from binary data.", exception);
                return new GenericResult<Guid?>(exception, "File '" + name + "' could not be stored from binary data.");
            }
        }

        /// <summary>
        /// Stores the file from the specified <paramref name="fileName"/> under the specified <paramref name="name"/> and object reference (<paramref name="typeId"/>, <paramref name="objectId"/>).
        /// </summary>
        /// <param name="databaseConnectionString">The database connection string.</param>
        /// <param name="typeId">The type id to reference.</param>
        /// <param name="objectId">The object id to reference.</param>
        /// <param name="name">The name of the file.</param>
        /// <param name="comment">The comment of the file.</param>
        /// <param name="uploadedBy">Optional. The user name the that uploaded the file.</param>
        /// <param name="timeout">The timeout to use. Use '-1' for default.</param>
        /// <param name="fileName">The data to store in the file storage.</param>
        public static GenericResult<Guid?> StoreFile(string databaseConnectionString, Guid? typeId, Guid? objectId, string name, string comment, string uploadedBy, int timeout, string fileName)
        {
            try
            {
                using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    return StoreFile(databaseConnectionString, typeId, objectId, Strings.CoalesceW(new[] { name, Path.GetFileName(fileName) }), comment, uploadedBy, timeout, stream);
                }
            }
            catch (Exception exception)
            {
                _storageLogger?.Error("CUST-Utility: File '" + name + "' could not be stored from " + fileName + ".", exception);
                return new GenericResult<Guid?>(exception, "File '" + name + "' could not be stored from " + fileName + ".");
            }
        }

        /// <summary>
        /// Stores the byte data under the specified file name and object reference (<paramref name="typeId"/>, <paramref name="objectId"/>).
        /// </summary>
        /// <param name="databaseConnectionString">The database connection string.</param>
        /// <param name="typeId">The type id to reference.</param>
        /// <param name="objectId">The object id to reference.</param>
        /// <param name="name">The name of the file.</param>
        /// <param name="comment">The comment of the file.</param>
        /// <param name="uploadedBy">Optional. The user name the that uploaded the file.</param>
        /// <param name="timeout">The timeout to use. Use '-1' for default.</param>
        /// <param name="stream">The stream to store in the file storage.</param>
        public static GenericResult<Guid?> StoreFile(string databaseConnectionString, Guid? typeId, Guid? objectId, string name, string comment, string uploadedBy, int timeout, Stream stream)
        {
            return StoreFile(databaseConnectionString, typeId, objectId, name, comment, uploadedBy, null, timeout, stream);
        }

        /// <summary>
        /// Stores the byte data under the specified file name and object reference (<paramref name="typeId"/>, <paramref name="objectId"/>).
        /// </summary>
        /// <param name="databaseConnectionString">The database connection string.</param>
        /// <param name="typeId">The type id to reference.</param>
        /// <param name="objectId">The object id to reference.</param>
        /// <param name="name">The name of the file.</param>
        /// <param name="comment">The comment of the file.</param>
        /// <param name="uploadedBy">Optional. The user name the that uploaded the file.</param>
        /// <param name="thumbnail">Optional. The thumbnail of the file.</param>
        /// <param name="timeout">The timeout to use. Use '-1' for default.</param>
        /// <param name="stream">The stream to store in the file storage.</param>
        public static GenericResult<Guid?> StoreFile(string databaseConnectionString, Guid? typeId, Guid? objectId, string name, string comment, string uploadedBy, string thumbnail, int timeout, Stream stream)
        {
            return StoreFile(databaseConnectionString, typeId, objectId, name, comment, uploadedBy, thumbnail, timeout, stream, null, null);
        }

        /// <summary>
        /// Stores the byte data under the specified file name and object reference (<paramref name="typeId"/>, <paramref name="objectId"/>).
        /// </summary>
        /// <param name="databaseConnectionString">The database connection string.</param>
        /// <param name="typeId">The type id to reference.</param>
        /// <param name="objectId">The object id to reference.</param>
        /// <param name="name">The name of the file.</param>
        /// <param name="comment">The comment of the file.</param>
        /// <param name="uploadedBy">Optional. The user name the that uploaded the file.</param>
        /// <param name="thumbnail">Optional. The thumbnail of the file.</param>
        /// <param name="timeout">The timeout to use. Use '-1' for default.</param>
        /// <param name="stream">The stream to store in the file storage.</param>
        /// <param name="folder">The folder to store the file in.</param>
        /// <param name="uploadedOn">Optional. Since when the file was uploaded. (Defaults to now)</param>
        public static GenericResult<Guid?> StoreFile(string databaseConnectionString, Guid? typeId, Guid? objectId, string name, string comment, string uploadedBy, string thumbnail, int timeout, Stream stream, string folder, DateTime? uploadedOn)
        {
            return StoreFile(databaseConnectionString, typeId, objectId, name, comment, uploadedBy, thumbnail, timeout, stream, folder, uploadedOn, new PairList<string>());
        }

        /// <summary>
        /// Stores the byte data under the specified file name and object reference (<paramref name="typeId"/>, <paramref name="objectId"/>).
        /// </summary>
        /// <param name="databaseConnectionString">The database connection string.</param>
        /// <param name="typeId">The type id to reference.</param>
        /// <param name="objectId">The object id to reference.</param>
        /// <param name="name">The name of the file.</param>
        /// <param name="comment">The comment of the file.</param>
        /// <param name="uploadedBy">Optional. The user name the that uploaded the file.</param>
        /// <param name="thumbnail">Optional. The thumbnail of the file.</param>
        /// <param name="timeout">The timeout to use. Use '-1' for default.</param>
        /// <param name="stream">The stream to store in the file storage.</param>
        /// <param name="folder">The folder to store the file in.</param>
        /// <param name="uploadedOn">Optional. Since when the file was uploaded. (Defaults to now)</param>
        /// <param name="additionalColumns">The additional columns to fill inside the DWPFileStorage item.</param>
        public static GenericResult<Guid?> StoreFile(string databaseConnectionString, Guid? typeId, Guid? objectId, string name, string comment, string uploadedBy, string thumbnail, int timeout,
                                                     Stream stream, string folder, DateTime? uploadedOn, PairList<string> additionalColumns)
        {
            var fileGuid = Guid.NewGuid();

            var info = new MplStorageFileData
            {
                FileGuid = fileGuid,
                ObjectID = objectId,
                TypeID = typeId,
                UniqueFileID = fileGuid,
                Name = name,
                Comment = comment,
                Thumbnail = thumbnail,
                UploadedBy = uploadedBy,
                UploadedOn = uploadedOn ?? DateTime.UtcNow,
                Uploaded = true,
                Folder = string.IsNullOrWhiteSpace(folder) && typeId.HasValue && objectId.HasValue ? "OBJ:" + objectId + "," + typeId : (string.IsNullOrWhiteSpace(folder) ? null : folder),
                Size = stream.Length,
            };

            var result = StoreFileInfo(databaseConnectionString, info, timeout, stream, additionalColumns);
            return new GenericResult<Guid?>(result.Ok, result.Data?.FileGuid, result.Message) {Exception = result.Exception};
        }

        /// <summary>
        /// Stores the file from the specified <paramref name="fileName"/> together with the specified <paramref name="info"/>.
        /// </summary>
        /// <param name="databaseConnectionString">The database connection string.</param>
        /// <param name="info">The file info to store.</param>
        /// <param name="timeout">The timeout to use. Use '-1' for default.</param>
        /// <param name="fileName">The file to store in the file storage.</param>
        /// <param name="additionalColumns">The additional columns to fill inside the DWPFileStorage item.</param>
        public static GenericResult<MplStorageFileInfo> StoreFileInfo(string databaseConnectionString, MplStorageFileInfo info, int timeout, string fileName, PairList<string> additionalColumns)
        {
            try
            {
                using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    return StoreFileInfo(databaseConnectionString, info, timeout, stream, additionalColumns);
                }
            }
            catch (Exception exception)
            {
                return new GenericResult<MplStorageFileInfo>(exception, "File '" + info.Name + "' could not be stored from " + fileName);
            }
        }

        #endregion
        #endregion

        #region Helper Methods

        private static List<string> _ref1Names;
        private static SchemaBuilder _schemaBuilder;
        private static SortedList<ObjectClassType, string> _objectClassTypeNames;
        private static SortedList<ObjectClassType, string> _dataDefinitionTypeNames;
        private static Pair<Version> _productVersions;

        private static object DbNullString(string value)
        {
            return string.IsNullOrWhiteSpace(value) ? _dbNullValue : value;
        }

        private static object DbNullString(DateTime? value)
        {
            return value == null ? _dbNullValue : value.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
