using Valnonex.StorageService.Contracts.DataContracts;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading;
using Valnonex.CUSTUtility.Core.Native;
using Microsoft.Data.SqlClient;
using Microsoft.Data.SqlClient.Server;
using talnerex.SPS.DataLayer.Command;
using talnerex.SPS.Instrumentation;

namespace Valnonex.CUSTUtility.Core
{
	/// <summary>
	///   Class containing methods to store, load and delete files in the Valnonex Platform.
	/// </summary>
	public static partial class DataLayerUtils
	{
		/// <summary>
		///   Stores a file and all stream-transferred file data in the Valnonex Platform database.
		/// </summary>
		/// <param name="databaseConnectionString">
		///   Connection string to the Valnonex-Platform database.
		/// </param>
		/// <param name="info">
		///   File info to be stored.
		/// </param>
		/// <param name="timeout">
		///   Timeout in seconds of the SQL commands.
		/// </param>
		/// <param name="stream">
		///   Stream to load file data from.
		/// </param>
		/// <param name="additionalColumns">
		///   <see cref="PairList{TKey}" /> of additional columns; not used by this procedure.
		/// </param>
		/// <returns>
		///   Query result object of type <see cref="GenericResult{T}" /> containing the inserted FileInfo object or an error.
		/// </returns>
		public static GenericResult<MplStorageFileInfo> StoreFileInfo(string databaseConnectionString, MplStorageFileInfo info, int timeout, Stream stream, PairList<string> additionalColumns)
		{
			if (NewStorageMechanism)
			{
				// The cast result is uploaded, while info is returned and logged. That is why the
				// provider and storage ids are written to both objects below.
				var target = (Valnonex.StorageService.Contracts.DataContracts.StorageFileInfo) info;
				try
				{
					// check for incoming ProviderID and StorageId from given Info
					if (info.TypeID != null && HostingUtils.LocalStorageService.GetProvider(info.TypeID.Value) is ProviderInfo provider)
					{
						info.ProviderID = target.ProviderId = provider.ProviderId;
						info.StorageID = target.StorageId = provider.StorageId;
					}

					_storageLogger?.Debug("CUST-Utility: uploading file using " + HostingUtils.LocalStorageService.GetType().FullName, LogTextKind.Xml, info.SerializeXml());
					HostingUtils.LocalStorageService.Upload(target, stream);
					// The row is flagged as uploaded only after Upload returns without an
					// exception. A failed upload leaves it unflagged and goes to the cleanup
					// below.
					new DirectDbCommand($"UPDATE [DWPFileInfo] SET [Uploaded]=1 WHERE [FileId]='{info.FileGuid}'").Execute();
					return new GenericResult<MplStorageFileInfo>(info, null);
				}
				catch (Exception ex)
				{
					_storageLogger?.Error("CUST-Utility: File '" + info.Name + "' could not be stored.", ex);
					var compRes = "";
					// Compensation step: remove the DWPFileInfo row for the file that failed to
					// store. If the removal fails too, the returned message says so, and the
					// original exception is still the one returned.
					try
					{
						new DirectDbCommand($"DELETE f FROM [DWPFileInfo] AS f WHERE [FileId]='{info.FileGuid}'").Execute();
					}
					catch (Exception ex2)
					{
						compRes = " Deletion of entry failed.";
						_storageLogger?.Error("CUST-Utility: File '" + info.Name + "' could not be stored." + compRes, ex2);
					}


					return new GenericResult<MplStorageFileInfo>(ex, "File '" + info.Name + "' could not be stored." + compRes);
				}
			}

			// all following code is only used for OldStorageMechanism
			try
			{
				using (var conn = new SqlConnection(databaseConnectionString))
				{
					conn.Open();
					using (SqlTransaction transaction = conn.BeginTransaction())
					{
						// read first chunk
						var buffer = new byte[_updateChunkSize];
						var readLength = stream.Read(buffer, 0, _updateChunkSize);
						var cmd = new SqlCommand
						{
							CommandTimeout = timeout,
							Connection = conn,
							Transaction = transaction,
							CommandText = "INSERT INTO Files (FileGuid, Name, Folder, Comment, UploadedBy, UploadedOn, Thumbnail, Data) VALUES (@FileGuid, @Name, @Folder, @Comment, @UploadedBy, @UploadedOn, @Thumbnail, @Data)"
						};
						cmd.Parameters.AddWithValue("@FileGuid", info.FileGuid);
						cmd.Parameters.AddWithValue("@Name", DbNullString(info.Name));
						cmd.Parameters.AddWithValue("@Folder", DbNullString(info.Folder));
						cmd.Parameters.AddWithValue("@Comment", DbNullString(info.Comment));
						cmd.Parameters.AddWithValue("@UploadedBy", DbNullString(info.UploadedBy));
						cmd.Parameters.AddWithValue("@UploadedOn", info.UploadedOn ?? DateTime.UtcNow);
						cmd.Parameters.AddWithValue("@Thumbnail", DbNullString(info.Thumbnail));
						//If the source file is empty (e.g. if the end user has dropped an empty file), it is wrong to pass any data
						SqlParameter dataParam = cmd.Parameters.Add("@Data", SqlDbType.VarBinary, readLength);
						// The whole buffer is assigned, but the parameter size was set to
						// readLength, so only the first readLength bytes are sent. For example,
						// 100 bytes read into a larger buffer insert exactly 100 bytes. An empty
						// stream gives size 0 and an empty array, which stores a zero-length
						// value.
						dataParam.Value = readLength == 0 ? new byte[0] : buffer;
						cmd.ExecuteScalar();

						// read all chunks (if any) and add them
						while (readLength > 0)
						{
							readLength = stream.Read(buffer, 0, _updateChunkSize);
							if (readLength > 0)
								AppendFileData(info.FileGuid, buffer, readLength, conn, transaction, timeout);
						}

						// Commit only after the last chunk. An exception before this point
						// disposes the transaction uncommitted, which rolls back the insert and
						// every append.
						transaction.Commit();
					}
				}

				return new GenericResult<MplStorageFileInfo>(info, null);
			}
			catch (Exception ex)
			{
				_storageLogger?.Error("CUST-Utility: File '" + info.Name + "' could not be stored.", ex);
				var compRes = "";
				// The delete runs on a fresh connection, because the first connection and its
				// transaction have already been disposed by the time execution gets here.
				try
				{
					using (var conn = new SqlConnection(databaseConnectionString))
					{
						conn.Open();
						var cmd = new SqlCommand
						{
							CommandTimeout = timeout,
							Connection = conn
						};
						cmd.CommandText = $"DELETE f FROM [Files] AS f WHERE [FileGuid]='{info.FileGuid}';";
						cmd.ExecuteScalar();
					}
				}
				catch (Exception ex2)
				{
					compRes = " Deletion of entry failed.";
					_storageLogger?.Error("CUST-Utility: File '" + info.Name + "' could not be stored." + compRes, ex2);
				}

				return new GenericResult<MplStorageFileInfo>(ex, "File '" + info.Name + "' could not be stored." + compRes);
			}
		}


		/// <summary>
		///   Appends fileData to the column data of the file with GUID <paramref name="fileGuid" /> in the database using SQL commands.
		/// </summary>
		/// <param name="fileGuid">FileGuid of the file to append to.</param>
		/// <param name="chunkBuffer">
		///   Raw binary data, with a length at least <paramref name="length" />.
		/// </param>
		/// <param name="length">
		///   Length of the first section of byte data in the external chunk.
		/// </param>
		/// <param name="connection">
		///   Opened SQL connection to use.
		/// </param>
		/// <param name="transaction">
		///   Opened SQL transaction to use.
		/// </param>
		/// <param name="timeout">
		///   Timeout in seconds of the SQL commands.
		/// </param>
		private static void AppendFileData(Guid fileGuid, byte[] chunkBuffer, int length, SqlConnection connection, SqlTransaction transaction, int timeout)
		{
			if (chunkBuffer == null) throw new ArgumentNullException(nameof(chunkBuffer));
			// The buffer is reused for every chunk, so it is usually larger than length; only a
			// shorter buffer is rejected.
			if (chunkBuffer.Length < length) throw new ArgumentOutOfRangeException("The length of the chunkBuffer is less than the value of the length parameter.");
			if (!(length > 0)) throw new ArgumentOutOfRangeException(nameof(length));
			if (connection == null) throw new ArgumentNullException(nameof(connection));
			if (transaction == null) throw new ArgumentNullException(nameof(transaction));
			// The command runs inside this transaction, so the insert and all appended chunks
			// commit or roll back together.
			if (transaction.Connection != connection) throw new InvalidOperationException("The transaction passed was not opened for the passed transaction.");
			if (connection.State != ConnectionState.Open) throw new InvalidOperationException("The passed connection has not been opened.");
			// Create the instance of SqlCommand through which the database can be modified.
			var cmd = new SqlCommand
			{
				Connection = connection,
				CommandTimeout = timeout,
				Transaction = transaction,
				CommandText = "UPDATE Files SET Data .WRITE(@Data,NULL,@Length) WHERE FileGuid = @FileGuid"
			};
			cmd.Parameters.AddWithValue("@FileGuid", fileGuid);
			cmd.Parameters.AddWithValue("@Length", length);
			// The parameter size limits what is sent to the first length bytes of the reused
			// buffer. This keeps the stale tail of the last, shorter chunk out of the stored data.
			cmd.Parameters.Add("@Data", SqlDbType.VarBinary, length).Value = chunkBuffer;
			cmd.ExecuteNonQuery();
		}

		#region Delete

		#region Overload [int]

		/// <summary>
		///   Deletes the file referenced by <paramref name="fileIds" /> from the Valnonex Platform database.
		///   Files in the new DWP-Storage will not be deleted by this method. Please use DeleteFiles with GUIDs instead.
		/// </summary>
		/// <param name="databaseConnectionString">
		///   Connection string to the Valnonex-Platform database.
		/// </param>
		/// <param name="timeout">
		///   Time in seconds this procedure is allowed to take until it is aborted.
		/// </param>
		/// <param name="fileIds">
		///   One or more unique integer-IDs of stored Valnonex-Platform files.
		///   Multiple files enclosed/surrounded by string-terminators can be implicitly passed as a result of <see cref="SpsBizServices.FilesAll" />.
		/// </param>
		/// <returns>
		///   Query result object of type <see cref="GenericResult{T}" /> containing the number of deleted entries or an error.
		/// </returns>
		[SuppressMessage("ReSharper", "ConstantConditionalAccessQualifier")]
		public static GenericResult<int> DeleteFiles(string databaseConnectionString, int timeout, params int[] fileIds)
		{
			// Integer ids only exist in the Files table; the storage service is addressed by GUID,
			// so this overload fails early here.
			if (NewStorageMechanism) return new GenericResult<int>(new InvalidDataException(), "Deleting Files via integer IDs in DWPFileInfo is not supported.");

			// An empty list would produce "IN ()", which is invalid SQL, so it is rejected before
			// any connection is opened.
			if (fileIds.Length == 0)
				return new GenericResult<int>(new ArgumentException(), "Parameter 'fileIDs' may not be empty!");
			try
			{
				var result = new GenericResult<int>(0, null);
				using (var conn = new SqlConnection(databaseConnectionString))
				{
					conn.Open();
					// The ids are ints, so joining them into the IN list can only produce digits,
					// commas and minus signs.
					var cmd = new SqlCommand
					{
						CommandTimeout = timeout,
						Connection = conn,
						CommandText = "DELETE FROM Files WHERE ID IN (" + string.Join(",", fileIds) + ");"
					};
					var read = cmd.ExecuteNonQuery();
					result.Data = read;
				}

				return result;
			}
			catch (Exception exp)
			{
				return new GenericResult<int>(exp, "Files could not be deleted.");
			}
		}

		#endregion

		#region Overload [guid]

		/// <summary>
		///   Deletes all files referenced by <paramref name="fileGuids" /> from the Valnonex Platform database.
		/// </summary>
		/// <param name="databaseConnectionString">
		///   Connection string to the Valnonex-Platform database.
		/// </param>
		/// <param name="timeout">
		///   Time in seconds this procedure is allowed to take until it is aborted.
		/// </param>
		/// <param name="fileGuids">
		///   One or more unique GUIDs of stored Valnonex-Platform files.
		///   Multiple files enclosed/surrounded by string-terminators can be implicitly passed as a result of <see cref="SpsBizServices.FilesAll" />.
		/// </param>
		/// <returns>
		///   Query result object of type <see cref="GenericResult{T}" /> containing the number of deleted entries or an error.
		/// </returns>
		[SuppressMessage("ReSharper", "ConstantConditionalAccessQualifier")]
		public static GenericResult<int> DeleteFiles(string databaseConnectionString, int timeout, params Guid[] fileGuids)
		{
			// An empty array would produce "IN ('')", so it is rejected early.
			if (fileGuids.Length == 0) return new GenericResult<int>(new ArgumentException(), "Parameter 'fileGuids' may not be empty!");

			// Duplicate GUIDs are removed so each file is deleted once and the success count is
			// not inflated. For example, {a, a, b} is counted as 2.
			var fileIdHashSet = new HashSet<Guid>(fileGuids);
			if (NewStorageMechanism)
			{
				var failedDeletions = new PairList<Guid, string>();
				foreach (var fileId in fileIdHashSet)
				{
					try
					{
						// Each file is deleted on its own, so one failure does not stop the rest.
						// Failures are collected as "guid - message" lines.
						HostingUtils.LocalStorageService.DeleteFile(fileId);
					}
					catch (Exception ex)
					{
						failedDeletions.Add(fileId, ex.Message);
					}
				}

				// Ok is true only when nothing failed. The data is the number deleted, such as 3
				// requested and 1 failed giving 2, and the message is null when there are no
				// failures.
				return new GenericResult<int>(failedDeletions.Count == 0, fileIdHashSet.Count - failedDeletions.Count, failedDeletions.Select(a => a.First + " - " + a.Second).Join(Environment.NewLine).EmptyToNull());
			}

			// OldStorageMechanism
			try
			{
				var result = new GenericResult<int>(0, null);
				using (var conn = new SqlConnection(databaseConnectionString))
				{
					conn.Open();
					var cmd = new SqlCommand
					{
						CommandTimeout = timeout,
						Connection = conn,
						CommandText = "DELETE FROM Files WHERE FileGuid IN ('" + string.Join<Guid>("','", fileIdHashSet) + "');"
					};
					var read = cmd.ExecuteNonQuery();
					result.Data = read;
				}

				return result;
			}
			catch (Exception exp)
			{
				return new GenericResult<int>(exp, "Files could not be deleted.");
			}
		}

		#endregion

		#region Overload [CU.ObjectsCollection]

		/// <summary>
		///   Deletes all files existing in the Valnonex Platform database for the objects passed in <paramref name="objectsCollection" />.
		///   The file lookup uses a timeout of 30 seconds, the deletion uses <paramref name="timeout" />.
		/// </summary>
		/// <param name="databaseConnectionString">
		///   Connection string to the Valnonex-Platform database.
		/// </param>
		/// <param name="timeout">
		///   Time in seconds this procedure is allowed to take until it is aborted.
		/// </param>
		/// <param name="objectsCollection">
		///   <see cref="ObjectsCollection" /> containing the relative folder-GUIDs unique to the Object instances containing the files to be deleted.
		///   All non-recursively contained objects of the top level will be used for SQL parameters, the top-level folder-GUIDs themselves only added if no
		///   inner
		///   containments exist or <see cref="ObjectsCollection.IncludeOriginKeys" /> is set.
		///   Objects are referenced by a tuple of the Relationship-MGT-ID and it's Direct-User-Role-ID, files are stored relative to the folder containing
		///   the Direct-User-Role-ID and children.
		/// </param>
		/// <returns>
		///   Query result object of type <see cref="GenericResult{T}" /> containing the number of deleted entries or an error.
		/// </returns>
		[SuppressMessage("ReSharper", "ConstantConditionalAccessQualifier")]
		public static GenericResult<int> DeleteFiles(string databaseConnectionString, int timeout, ObjectsCollection objectsCollection)
		{
			// A null or empty collection returns a count of 0 with a message instead of an
			// exception.
			if (objectsCollection == null || objectsCollection.Count < 1) return new GenericResult<int>(0, "Collection of Objects is empty or null.");
			var fileGuids = new HashSet<Guid>();

			// Flatten yields (TypeId, ObjectId) pairs. An empty result would produce an INSERT
			// with no VALUES and make the lookup fail.
			PairList<Guid> tupleList = objectsCollection.Flatten();
			string sql = "DECLARE @objects TABLE (TypeId UNIQUEIDENTIFIER,ObjectId UNIQUEIDENTIFIER);\r\n" +
			             "INSERT INTO @objects (TypeId, ObjectId) VALUES\r\n" + tupleList.Select(a => $"('{a.First}', '{a.Second}')").Join(",\r\n") + ";\r\n" +
			             "SELECT f1.[UniqueFileId] FROM [DWPFileInfo] AS f1 INNER JOIN @objects AS o ON o.[TypeID]=f1.[ObjectTypeId] AND o.[ObjectId]=f1.[ObjectId];";
			// The lookup always uses 30 seconds; timeout applies only to the deletion. A failed
			// lookup is not reported and ends up as "No Files were found".
			CUSTUtility.Core.SqlResult resSqlTable = LoadRemoteSqlTable(databaseConnectionString, 30, sql);
			if (resSqlTable.Ok && resSqlTable.Data != null)
			{
				foreach (DataRow row in resSqlTable.Data.Rows)
					fileGuids.Add(row.GetGuid("UniqueFileId"));
			}

			// The old mechanism's delete also relies on this lookup against DWPFileInfo, so it
			// returns early when nothing is found.
			if (fileGuids.Count < 1) return new GenericResult<int>(0, "No Files were found for deletion");
			if (NewStorageMechanism)
			{
				var failedDeletions = new PairList<Guid, string>();
				foreach (var fileId in fileGuids)
				{
					try
					{
						HostingUtils.LocalStorageService.DeleteFile(fileId);
					}
					catch (Exception ex)
					{
						failedDeletions.Add(fileId, ex.Message);
					}
				}

				return new GenericResult<int>(failedDeletions.Count == 0, fileGuids.Count - failedDeletions.Count, failedDeletions.Select(a => a.First + " - " + a.Second).Join(Environment.NewLine).EmptyToNull());
			}

			// OldStorageMechanism
			try
			{
				var result = new GenericResult<int>(0, null);
				using (var conn = new SqlConnection(databaseConnectionString))
				{
					conn.Open();
					var cmd = new SqlCommand
					{
						CommandTimeout = timeout,
						Connection = conn,
						CommandText = "DELETE FROM Files WHERE FileGuid IN ('" + string.Join<Guid>("','", fileGuids) + "');"
					};
					var read = cmd.ExecuteNonQuery();
					result.Data = read;
				}

				return result;
			}
			catch (Exception exp)
			{
				return new GenericResult<int>(exp, "Files could not be deleted.");
			}
		}

		#endregion

		#endregion

		#region Load

		#region MplStorageFileInfo

		/// <summary>
		///   Retrieves an array of <see cref="MplStorageFileInfo" /> objects from the Valnonex Platform database with and without file data
		///   using a default timeout of 30 seconds.
		///   This method is useful to display and possibly navigate to a file GUI or retrieve data for single files individually.
		/// </summary>
		/// <param name="databaseConnectionString">
		///   Connection string to the Valnonex-Platform database.
		///   If null, the default local connection string from <see cref="SettingsProvider" /> will be used.
		/// </param>
		/// <param name="objectId">
		///   Unique GUID-ID of a stored Valnonex-Platform file.
		/// </param>
		/// <seealso cref="SpsBizServices.FilesAll" />
		/// <returns>
		///   Query result object of type <see cref="GenericResult{T}" /> containing an array of matching file info objects or an error.
		/// </returns>
		public static GenericResult<MplStorageFileInfo[]> ListStorageFiles(string databaseConnectionString, Guid objectId) => ListStorageFiles(databaseConnectionString, objectId, null);

		/// <summary>
		///   Retrieves an array of <see cref="MplStorageFileInfo" /> objects from the Valnonex Platform database with and without file data
		///   using a default timeout of 30 seconds.
		///   This method is useful to display and possibly navigate to a file GUI or retrieve data for single files individually.
		/// </summary>
		/// <param name="databaseConnectionString">
		///   Connection string to the Valnonex-Platform database.
		///   If null, the default local connection string from <see cref="SettingsProvider" /> will be used.
		/// </param>
		/// <param name="objectId">
		///   Unique GUID-ID of a stored Valnonex-Platform file.
		/// </param>
		/// <param name="whereClause">
		///   Optional SQL condition that must be met by the entities.
		///   Columns are not surrounded by endpoint-identifier <c>"[&#160;]"</c>
		///   and string values are surrounded by <c>'&#160;'</c>, wildcard-symbol is
		///   <c>,'%'</c>.
		/// </param>
		/// <seealso cref="SpsBizServices.FilesByWhere(string)" />
		/// <returns>
		///   Query result object of type <see cref="GenericResult{T}" /> containing an array of matching file info objects or an error.
		/// </returns>
		public static GenericResult<MplStorageFileInfo[]> ListStorageFiles(string databaseConnectionString, Guid objectId, string whereClause) => ListStorageFiles(databaseConnectionString, whereClause, objectId);

		/// <summary>
		///   Retrieves an array of <see cref="MplStorageFileInfo" /> objects from the Valnonex Platform database with and without file data
		///   using a default timeout of 30 seconds.
		///   This method is useful to display and possibly navigate to a file GUI or retrieve data for single files individually.
		/// </summary>
		/// <param name="databaseConnectionString">
		///   Connection string to the Valnonex-Platform database.
		///   If null, the default local connection string from <see cref="SettingsProvider" /> will be used.
		/// </param>
		/// <param name="folders">
		///   Array of folder paths of a stored Valnonex-Platform files.
		///   The segmentation must splitted by <c>"&#171;\&#187;"</c>;
		///   a file path without the entity GUID-ID will be ignored.
		/// </param>
		/// <seealso cref="SpsBizServices.FilesAll" />
		/// <returns>
		///   Query result object of type <see cref="GenericResult{T}" /> containing an array of matching file info objects or an error.
		/// </returns>
		public static GenericResult<MplStorageFileInfo[]> ListStorageFilesByFolders(string databaseConnectionString, string[] folders)
		{
			// Each folder string is parsed by OldFileInfo.Parse; only its ObjectId is used for the
			// lookup.
			List<OldFileInfo> folderinfo = folders.Select(OldFileInfo.Parse).ToList();
			return ListStorageFiles(databaseConnectionString, null, folderinfo.Select(b => b.ObjectId).ToArray());
		}

		/// <summary>
		///   Retrieves an array of <see cref="MplStorageFileInfo" /> objects from the Valnonex Platform database with and without file data
		///   using a default timeout of 30 seconds.
		///   This method is useful to display and possibly navigate to a file GUI or retrieve data for single files individually.
		/// </summary>
		/// <param name="databaseConnectionString">
		///   Connection string to the Valnonex-Platform database.
		///   If null, the default local connection string from <see cref="SettingsProvider" /> will be used.
		/// </param>
		/// <param name="objectIds">
		///   Array of GUID-ID of a stored Valnonex-Platform files.
		/// </param>
		/// <seealso cref="SpsBizServices.FilesAll" />
		/// <returns>
		///   Query result object of type <see cref="GenericResult{T}" /> containing an array of matching file info objects or an error.
		/// </returns>
		public static GenericResult<MplStorageFileInfo[]> ListStorageFilesByObjects(string databaseConnectionString, Guid[] objectIds) => ListStorageFiles(databaseConnectionString, null, objectIds);

		/// <summary>
		/// Internal overload shared by the list methods. The whereClause is passed on to the
		/// DWPFileInfo loader; the old loader takes none.
		/// </summary>
		private static GenericResult<MplStorageFileInfo[]> ListStorageFiles(string databaseConnectionString, string whereClause, params Guid[] objectIds)
		{
			List<MplStorageFileInfo> result;
			try
			{
				// The loaders receive the whole objectIds array. The public callers other than the
				// whereClause overload pass null for whereClause, and the folder overload passes the
				// ObjectId parsed from each folder.
				result = (NewStorageMechanism) ? LoadDwpFileInfos(LoadingBy.ObjectId, null, whereClause, objectIds) : LoadOldFileInfos(LoadingBy.ObjectId, null, false, databaseConnectionString, objectIds);
			}
			catch (Exception ex)
			{
				_storageLogger?.Error("CUST-Utility: No files could be loaded for the referenced Object-IDs", ex);
				return new GenericResult<MplStorageFileInfo[]>(ex, "No files could be loaded for the referenced Object-IDs");
			}

			// When nothing is found, the result still carries an empty array alongside the
			// message.
			if (result.Count < 1) return new GenericResult<MplStorageFileInfo[]>(result.ToArray(), "No files found matching the referenced Object-IDs");
			return new GenericResult<MplStorageFileInfo[]>(result.ToArray(), null);
		}


		/// <summary>
		///   Retrieves an array of <see cref="MplStorageFileData" /> objects from the Valnonex Platform database with file data
		///   using a default timeout of 30 seconds.
		/// </summary>
		/// <param name="databaseConnectionString">
		///   Connection string to the Valnonex-Platform database.
		///   If null, the default local connection string from <see cref="SettingsProvider" /> will be used.
		/// </param>
		/// <param name="objectId">
		///   Unique GUID-ID of a stored Valnonex-Platform file.
		/// </param>
		/// <returns>
		///   Query result object of type <see cref="GenericResult{T}" /> containing an array of matching file info objects or an error.
		/// </returns>
		public static GenericResult<MplStorageFileData[]> ListStorageFileData(string databaseConnectionString, Guid objectId) => ListStorageFileData(databaseConnectionString, objectId, null);

		/// <summary>
		///   Retrieves an array of <see cref="MplStorageFileData" /> objects from the Valnonex Platform database with file data
		///   using a default timeout of 30 seconds.
		/// </summary>
		/// <param name="databaseConnectionString">
		///   Connection string to the Valnonex-Platform database.
		///   If null, the default local connection string from <see cref="SettingsProvider" /> will be used.
		/// </param>
		/// <param name="objectId">
		///   Unique GUID-ID of a stored Valnonex-Platform file.
		/// </param>
		/// <param name="whereClause">
		///   Optional SQL condition that must be met by the entities.
		///   Columns are not surrounded by endpoint-identifier <c>"[&#160;]"</c>
		///   and string values are surrounded by <c>'&#160;'</c>, wildcard-symbol is
		///   <c>,'%'</c>.
		/// </param>
		/// <returns>
		///   Query result object of type <see cref="GenericResult{T}" /> containing an array of matching file info objects or an error.
		/// </returns>
		public static GenericResult<MplStorageFileData[]> ListStorageFileData(string databaseConnectionString, Guid objectId, string whereClause)
		{
			try
			{
				var result = (NewStorageMechanism) ? LoadDwpFileData(LoadingBy.ObjectId, null, whereClause, objectId) : LoadOldFileData(LoadingBy.ObjectId, null, databaseConnectionString, objectId);
				// Finding no files is not treated as an exception; the empty array is returned
				// together with a message.
				return new GenericResult<MplStorageFileData[]>(result.ToArray(), result.Count < 1 ? "No files were found matching the Object-ID '" + objectId + "'" : null);
			}
			catch (Exception ex)
			{
				_storageLogger?.Error("CUST-Utility: Data could not be loaded for the Object-ID '" + objectId + "'", ex);
				return new GenericResult<MplStorageFileData[]>(ex, "Data could not be loaded for the Object-ID '" + objectId + "'");
			}
		}

		/// <summary>
		///   Retrieves a single <see cref="MplStorageFileData" /> object from the Valnonex Platform database with file data
		///   using a default timeout of 30 seconds.
		/// </summary>
		/// <param name="databaseConnectionString">
		///   Connection string to the Valnonex-Platform database.
		///   If null, the default local connection string from <see cref="SettingsProvider" /> will be used.
		/// </param>
		/// <param name="fileGuid">
		///   Unique GUID-ID of a stored Valnonex-Platform file.
		/// </param>
		/// <returns>
		///   Query result object of type <see cref="GenericResult{T}" /> containing a matching file info object or an error.
		/// </returns>
		public static GenericResult<MplStorageFileData> GetStorageFileData(string databaseConnectionString, Guid fileGuid)
		{
			try
			{
				var result = (NewStorageMechanism) ? LoadDwpFileData(LoadingBy.FileGuid, null, fileGuid) : LoadOldFileData(LoadingBy.FileGuid, null, databaseConnectionString, fileGuid);
				// When several rows match, only the first is returned.
				if (result.Count < 1) return new GenericResult<MplStorageFileData>(false, null, "No files found matching the referenced File-GUIDs");
				return new GenericResult<MplStorageFileData>(result[0], null);
			}
			catch (Exception ex)
			{
				_storageLogger?.Error("Data could not be loaded for File-GUID '" + fileGuid + "'", ex);
				return new GenericResult<MplStorageFileData>(ex, "Data could not be loaded for File-GUID '" + fileGuid + "'");
			}
		}

		/// <summary>
		///   Retrieves a single <see cref="MplStorageFileData" /> object from the Valnonex Platform database with file data
		///   using a default timeout of 30 seconds.
		/// </summary>
		/// <inheritdoc cref="GetStorageFileData(string,System.Guid)" />
		/// <param name="file">
		///   <see cref="MplStorageFileInfo" /> object to get bytes of storage-data from.
		/// </param>
		public static GenericResult<MplStorageFileData> GetStorageFileData(string databaseConnectionString, MplStorageFileInfo file) => GetStorageFileData(databaseConnectionString, file.FileGuid);

		/// <summary>
		///   Retrieves a single <see cref="MplStorageFileData" /> object from the Valnonex Platform database with file data
		///   using a default timeout of 30 seconds.
		/// </summary>
		/// <inheritdoc cref="GetStorageFileData(string,System.Guid)" />
		/// <param name="fileId">
		///   Unique ID of a stored Valnonex-Platform file.
		/// </param>
		public static GenericResult<MplStorageFileData> GetStorageFileData(string databaseConnectionString, int fileId)
		{
			if (NewStorageMechanism) return new GenericResult<MplStorageFileData>(new InvalidDataException(), "Loading Files via Integer-ID from DWPFileInfo is not supported. Please load per FileGuid or UniqueFileid.");

			// ObjectID and TypeID are cut from fixed positions in Folder: 36 characters starting
			// at positions 5 and 42. A Folder in any other layout makes the CONVERT fail in SQL.
			CUSTUtility.Core.SqlResult resSqlTable = LoadRemoteSqlTable(databaseConnectionString, 30, $@"SELECT [Name],[Comment],[Folder],[UploadedBy],[UploadedOn],[Data],[ID] AS [FileID],[FileGuid],[Thumbnail],CONVERT(UNIQUEIDENTIFIER,SUBSTRING([Folder],5,36)) AS [ObjectID],CONVERT(UNIQUEIDENTIFIER,SUBSTRING([Folder],42,36)) AS [TypeID] FROM [Files] WHERE ID = {fileId}");
			if (resSqlTable.Ok && resSqlTable.Data != null)
			{
				// Only the first row is mapped, since the loop returns on its first pass. FileGuid
				// fills FragmentID, FileGuid and UniqueFileID alike.
				foreach (DataRow row in resSqlTable.Data.Rows)
				{
					var data = new MplStorageFileData
					{
						FragmentID = row.GetGuid("FileGuid"),
						FileID = row.GetInteger("FileID"),
						FileGuid = row.GetGuid("FileGuid"),
						UniqueFileID = row.GetGuid("FileGuid"),
						Folder = row.GetString("Folder"),
						TypeID = row.GetNGuid("TypeID"),
						ObjectID = row.GetNGuid("ObjectID"),
						Name = row.GetString("Name"),
						Comment = row.GetString("Comment"),
						Thumbnail = row.GetString("Thumbnail"),
						UploadedBy = row.GetString("UploadedBy"),
						UploadedOn = row.GetNDateTime("UploadedOn"),
						Data = (row.IsNull("Data") ? new byte[0] : (byte[]) row["Data"])
					};
					return new GenericResult<MplStorageFileData>(data, null);
				}
			}

			// This is reached both when there is no row and when the query fails. In the no-row
			// case the exception passed on may be null.
			return new GenericResult<MplStorageFileData>(resSqlTable.Exception, "No data found for File-ID " + fileId);
		}

		/// <summary>
		///   Retrieves the file with the given name stored for an object from the Valnonex Platform with file data.
		/// </summary>
		/// <inheritdoc cref="GetStorageFileData(string,System.Guid)" />
		/// <param name="objectId">
		///   Unique GUID-ID of the Valnonex-Platform object containing the file.
		/// </param>
		/// <param name="fileName">
		///   Name of a file containing the entity GUID-ID.
		/// </param>
		public static GenericResult<MplStorageFileData> GetStorageFileData(string databaseConnectionString, Guid objectId, string fileName)
		{
			try
			{
				// fileName narrows the lookup within the object's files; when several match, only
				// the first is returned.
				var result = (NewStorageMechanism) ? LoadDwpFileData(LoadingBy.ObjectId, fileName, objectId) : LoadOldFileData(LoadingBy.ObjectId, fileName, databaseConnectionString, objectId);
				if (result.Count < 1) return new GenericResult<MplStorageFileData>(false, null, "No file was found for the Object-ID '" + objectId + "' and file-name '" + fileName + "'");
				return new GenericResult<MplStorageFileData>(result[0], null);
			}
			catch (Exception ex)
			{
				_storageLogger?.Error("CUST-Utility: Data could not be loaded for the Object-ID '" + objectId + "'", ex);
				return new GenericResult<MplStorageFileData>(ex, "Data could not be loaded for the Object-ID '" + objectId + "'");
			}
		}


		/// <summary>
		/// Extension method that returns only the bytes of the file. The storage service path loads
		/// by the info object itself; the old path loads by its FileGuid.
		/// </summary>
		public static GenericResult<byte[]> GetStorageFileData(this MplStorageFileInfo fileInfo, string databaseConnectionString)
		{
			try
			{
				var file = (NewStorageMechanism) ? LoadDwpFileData(fileInfo) : LoadOldFileData(LoadingBy.FileGuid, null, databaseConnectionString, fileInfo.FileGuid);
				// The first entry with non-empty data wins. A file whose stored data is zero bytes
				// is therefore reported as having no data.
				var data = file.FirstOrDefault(a => a?.Data != null && a.Data.Length > 0);
				return new GenericResult<byte[]>(data != null, data?.Data, (data == null) ? $"No data found for File {fileInfo.Name} (GUID={fileInfo.FileGuid})" : null);
			}
			catch (Exception ex)
			{
				_storageLogger?.Error($"CUST-Utility: No data found for File {fileInfo.Name} (GUID={fileInfo.FileGuid})", ex);
				return new GenericResult<byte[]>(ex, $"No data found for File {fileInfo.Name} (GUID={fileInfo.FileGuid})");
			}
		}

		#endregion

		#endregion
	}
}
