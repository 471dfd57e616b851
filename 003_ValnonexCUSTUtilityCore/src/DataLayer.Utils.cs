/*
 * Provides static helpers over the SPS data layer and plain SQL Server connections: copying file
 * records to another object, running SQL through DirectDbCommand or a separate SqlConnection,
 * reading single values from classes, and resolving display expressions. Several members share
 * lazily filled static caches (_ref1Names, _schemaBuilder, _classDisplayExpressions,
 * _typeDisplayExpressions), which are filled on first use and rebuilt only when a reload flag is
 * passed. The SQL loaders that return SqlResult or GenericResult catch exceptions and report them
 * inside the result rather than throwing. IsCustomTable reads the list that Ref1Names fills, so
 * Ref1Names has to run first.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;

using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Schema;
using talnerex.SPS.DataLayer.Schema.Internal;
using talnerex.SPS.DataLayer.Query;
using talnerex.SPS.DataLayer.Command;
using talnerex.SPS.DataLayer.Transaction;

using Microsoft.Data.SqlClient;

using Valnonex.DataLayer.Common;
using Valnonex.StorageService.Contracts.DataContracts;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// This class contains some extensions for the 'talnerex.SPS.DataLayer' namespace like 'SPSDataEngine'.
    /// </summary>
    public static partial class DataLayerUtils
    {
        /// <summary>
        /// Copies the file record found by its unique id onto a target type and object. Storage is
        /// shared when allowed and possible; otherwise the file content itself is duplicated.
        /// Failures come back as an unsuccessful GenericResult rather than as an exception.
        /// </summary>
        public static GenericResult<MplStorageFileInfo> CopyFile(Guid sourceUniqueFileId, Guid targetTypeId, Guid targetObjectId, bool shallowIfPossible = true)
        {
            try
            {
                // Exactly one matching record is required. Zero and several matches both end in a
                // failed result before anything is written.
                var all = LoadDwpFileInfos(LoadingBy.UniqueFileId, null, sourceUniqueFileId);
                if (all == null || all.Count < 1) return new GenericResult<MplStorageFileInfo>(false, null, "No DWPFileInfo entry was found for Unique-ID '" + sourceUniqueFileId.ToString() + "'.");
                if (all.Count > 1) return new GenericResult<MplStorageFileInfo>(false, null, "More than one DWPFileInfo entry was found for Unique-ID '" + sourceUniqueFileId.ToString() + "'. Please check the integrity of your system.");
                var one = all[0];
                // The copy gets a fresh Guid and is bound to the target type and object. Every
                // later step works on this copy and leaves the source record untouched.
                var result = one.Duplicate(Guid.NewGuid(), targetTypeId, targetObjectId);
                // The provider registered for the target type decides where the copy lives. With
                // no provider, the storage values produced by Duplicate stay as they are.
                var prov = HostingUtils.LocalStorageService.GetProvider(targetTypeId, null);
                if (prov != null)
                {
                    result.ProviderID = prov.ProviderId;
                    result.StorageID = prov.StorageId;
                }

                // A hard copy happens when the caller forbids sharing, or when the storages
                // differ. For example, source storage A with target provider storage B forces a
                // hard copy even if shallowIfPossible is true.
                var hardCopy = !shallowIfPossible || one.StorageID != result.StorageID;
                if (hardCopy)
                {
                    // The new FileGuid is set before Upload, so the uploaded content is stored
                    // under a new file id in the target storage.
                    result.FileGuid = Guid.NewGuid(); // Must be new if the storage is different to generate the new file in the selected storage
                    // Streams the source file's content by its FileGuid and feeds it straight into
                    // Upload for the copy. The stream is disposed once the upload returns.
                    using (var stream = HostingUtils.LocalStorageService.DownloadSelected(new[] { one.FileGuid }, out _))
                    {
                        HostingUtils.LocalStorageService.Upload(result, stream);
                    }

                    // FragmentID is cleared only after the upload, so the returned info for a hard
                    // copy carries Guid.Empty as its fragment id.
                    result.FragmentID = Guid.Empty;
                }
                else
                {
                    // A shallow copy writes only a new DWPFileInfo row. That row points at the
                    // same FileGuid and storage as the source, so both records share one stored
                    // file.
                    DirectDbCommand.ExecuteNonQuery(cmd =>
                    {
                        // The row takes its ID from the copy's FragmentID and the fixed
                        // DwpFileInfoTypeId as TypeID. The text fields go through DbNullString.
                        cmd.CommandTimeout = 30;
                        cmd.CommandText = @"INSERT INTO DWPFileInfo ([ID],[Name],[BindAttribute],[Comment],[FileId],[ObjectId],[ObjectTypeId],[Size],[Storage],[Thumbnail],[TypeID],[UniqueFileId],[UpdatedBy],[UpdatedOn],[Uploaded]) VALUES (@Id,@Name,@BindAttribute,@Comment,@FileId,@ObjectId,@ObjectTypeId,@Size,@Storage,@Thumbnail,@TypeID,@UniqueFileId,@UpdatedBy,@UpdatedOn,@Uploaded)";
                        cmd.AddParameter("@Id", result.FragmentID);
                        cmd.AddParameter("@Name", DbNullString(result.Name));
                        cmd.AddParameter("@BindAttribute", DbNullString(result.BindAttribute));
                        cmd.AddParameter("@Comment", DbNullString(result.Comment));
                        cmd.AddParameter("@FileId", result.FileGuid);
                        cmd.AddParameter("@ObjectId", result.ObjectID);
                        cmd.AddParameter("@ObjectTypeId", result.TypeID);
                        cmd.AddParameter("@Size", result.Size);
                        cmd.AddParameter("@Storage", result.StorageID);
                        cmd.AddParameter("@Thumbnail", result.Thumbnail);
                        cmd.AddParameter("@TypeID", DwpFileInfoTypeId);
                        cmd.AddParameter("@UniqueFileId", result.UniqueFileID);
                        // The row's UpdatedBy and UpdatedOn columns are filled from the copy's
                        // UploadedBy and UploadedOn values.
                        cmd.AddParameter("@UpdatedBy", DbNullString(result.UploadedBy));
                        cmd.AddParameter("@UpdatedOn", DbNullString(result.UploadedOn));
                        // The Uploaded flag is stored as 1 or 0.
                        cmd.AddParameter("@Uploaded", result.Uploaded ? 1 : 0);
                    }, null);
                }

                return new GenericResult<MplStorageFileInfo>(result, null);
            }
            catch (Exception ex)
            {
                return new GenericResult<MplStorageFileInfo>(ex, "DWPFileInfo entry with Unique-ID '" + sourceUniqueFileId.ToString() + "' could not be copied.");
            }
        }

        /// <summary>
        /// Runs the query once against the given connection string, using a timeout of 50 seconds.
        /// The names are cached in _ref1Names, and the cache is rebuilt only when reload is true.
        /// </summary>
        public static List<string> Ref1Names(string production, bool reload = false)
        {
            if (reload || _ref1Names == null)
            {
                // The cache is replaced before the query runs. If the query fails, it stays as an
                // empty list instead of null.
                _ref1Names = new List<string>();

                // Selects every table in schema dbo that has no table of the same name in schema
                // ref1.
                var result = LoadRemoteSqlTable(production, 50,
                    @"SELECT d.TABLE_NAME FROM Information_schema.TABLES AS d 
LEFT JOIN Information_schema.TABLES AS r ON r.TABLE_NAME = d.TABLE_NAME AND r.TABLE_SCHEMA = 'ref1'
WHERE d.TABLE_SCHEMA = 'dbo' AND r.TABLE_NAME IS NULL;");
                if (result.Ok)
                {
                    foreach (DataRow dr in result.Data.Rows)
                    {
                        if (dr.TryGetValue<string>("TABLE_NAME", out var tableName)) _ref1Names.Add(tableName);
                    }
                }
            }

            return _ref1Names;
        }

        /// <summary>
        /// Case-insensitive lookup in the list filled by Ref1Names. A null name is looked up as
        /// "-".
        /// </summary>
        public static bool IsCustomTable(this string tableName) => _ref1Names.Contains(tableName ?? "-", StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The one and only history transaction id
        /// </summary>
        public static Guid HistoryTransactionId { get; } = new Guid("43becd5a-2c35-4b34-a8ae-1fd6eb006eef");

        /// <summary>
        /// Returns the current SPS API database schema version.
        /// </summary>
        public static int MaxSchemaMajor { get; } = 2;

        /// <summary>
        /// Returns the SPSDataEngine instance.
        /// </summary>
        public static SPSDataEngine DataEngine => SPSDataEngine.Instance();

        /// <summary>
        /// Returns the SchemaBuilder instance.
        /// </summary>
        public static SchemaBuilder SchemaBuilder => _schemaBuilder ?? (_schemaBuilder = DataEngine.GetSchemaBuilder());

        /// <summary>
        /// Returns the SchemaBuilder instance.
        /// </summary>
        public static talnerex.SPS.DataLayer.Schema.SchemaBuilder GetSchemaBuilder(bool reload)
        {
            // Shares the _schemaBuilder cache with the SchemaBuilder property. A reload here
            // replaces the instance that the property returns afterwards too.
            if (_schemaBuilder == null || reload == true) _schemaBuilder = DataEngine.GetSchemaBuilder();
            return _schemaBuilder;
        }

        /// <summary>
        /// Fills the given DataSet, or a new one when it is null, and returns the filled set. This
        /// lets callers chain the call or pass null.
        /// </summary>
        public static DataSet FillDataSet(this DataSet result, string sql, int timeout = 30, SPSTransaction spsTransaction = null, int startRecord = -1, int maxRecords = 0)
        {
            if (result == null) result = new DataSet();
            DirectDbCommand.FillDataSet(c => { c.CommandText = sql; c.CommandTimeout = timeout; }, result, spsTransaction, startRecord, maxRecords);

            return result;
        }

        /// <summary>
        /// Same as the extension overload but always starts from a new DataSet.
        /// </summary>
        public static DataSet FillDataSet(string sql, int timeout = 30, SPSTransaction spsTransaction = null, int startRecord = -1, int maxRecords = 0)
        {
            var result = new DataSet();
            DirectDbCommand.FillDataSet(c => { c.CommandText = sql; c.CommandTimeout = timeout; }, result, spsTransaction, startRecord, maxRecords);

            return result;
        }

        /// <summary>
        /// Null parameter values are sent as DBNull.Value. No transaction is passed, so the command
        /// runs outside any SPSTransaction.
        /// </summary>
        public static void ExecuteNonQuery(string sql, int timeout = 30, CommandType type = CommandType.Text, IDictionary<string, object> parameters = null)
        {
            DirectDbCommand.ExecuteNonQuery(cmd =>
            {
                cmd.CommandText = sql;
                cmd.CommandTimeout = timeout;
                cmd.CommandType = type;

                if (parameters != null)
                {
                    foreach (var parameter in parameters)
                    {
                        cmd.AddParameter(parameter.Key, parameter.Value ?? DBNull.Value);
                    }
                }
            }, null);
        }

        /// <summary>
        /// Overload that fixes CommandType.Text and otherwise behaves like the full overload.
        /// </summary>
        public static void ExecuteNonQuery(string sql, int timeout, IDictionary<string, object> parameters)
        {
            DirectDbCommand.ExecuteNonQuery(cmd =>
            {
                cmd.CommandText = sql;
                cmd.CommandTimeout = timeout;
                cmd.CommandType = CommandType.Text;

                if (parameters != null)
                {
                    foreach (var parameter in parameters)
                    {
                        cmd.AddParameter(parameter.Key, parameter.Value ?? DBNull.Value);
                    }
                }
            }, null);
        }

        /// <summary>
        /// Overload with a fixed 30-second timeout and CommandType.Text.
        /// </summary>
        public static void ExecuteNonQuery(string sql, IDictionary<string, object> parameters)
        {
            DirectDbCommand.ExecuteNonQuery(cmd =>
            {
                cmd.CommandText = sql;
                cmd.CommandTimeout = 30;
                cmd.CommandType = CommandType.Text;

                if (parameters != null)
                {
                    foreach (var parameter in parameters)
                    {
                        cmd.AddParameter(parameter.Key, parameter.Value ?? DBNull.Value);
                    }
                }
            }, null);
        }

        #region Utility-Methods to simplify SQL Reporting

        /// <summary>
        /// The SQL is always passed through string.Format with args, and the formatted text is kept
        /// in result.Sql for the caller.
        /// </summary>
        public static CUSTUtility.Core.SqlResult LoadSqlTableWithTimeout(string sql, int commandTimeout, params object[] args)
        {
            var result = new CUSTUtility.Core.SqlResult(new DataTable(), null)
            {
                Sql = string.Format(sql, args),
            };

            try
            {
                var ds = new DataSet();
                FillDataSet(ds, result.Sql, commandTimeout);
                // Ok is true only if at least one table came back. Only the first table becomes
                // Data.
                result.Ok = ds.Tables.Count > 0;
                if (result.Ok)
                {
                    result.Data = ds.Tables[0];
                    result.AssignSingleResult();
                }
                return result;
            }
            catch (Exception ex)
            {
                // The failure result keeps the formatted SQL so the caller can see which statement
                // failed.
                return new CUSTUtility.Core.SqlResult(ex, "SQL Query failed.") { Sql = result.Sql };
            }
        }

        public static CUSTUtility.Core.SqlResult LoadTable(string tableName, string whereClause = null, int commandTimeout = 30)
        {
            // The table name is bracketed and any ']' is doubled. The where clause, though, is
            // inserted verbatim in parentheses. Example: ("Orders", "Qty > 5") gives SELECT * FROM
            // [Orders] WHERE (Qty > 5), and "a]b" becomes [a]]b].
            var sql = "SELECT * FROM [" + (tableName ?? "").Replace("]", "]]") + "]" + (string.IsNullOrWhiteSpace(whereClause) ? "" : " WHERE (" + whereClause + ")");
            return LoadSqlTableWithTimeout(sql, commandTimeout);
        }

        public static CUSTUtility.Core.SqlResult LoadSqlTable(string sql, params object[] args)
        {
            // Uses the default 30-second timeout.
            return LoadSqlTableWithTimeout(sql, 30, args);
        }

        /// <summary>
        /// Opens its own SqlConnection to the given connection string instead of using
        /// DirectDbCommand. The query therefore runs outside the SPS data engine's connection and
        /// transactions.
        /// </summary>
        public static CUSTUtility.Core.SqlResult LoadRemoteSqlTable(string connectString, int commandTimeout, string sql, params object[] args)
        {
            var result = new CUSTUtility.Core.SqlResult(new DataTable(), null)
            {
                Sql = args.Length < 1 ? sql : string.Format(sql, args),
            };

            SqlConnection con = null;
            try
            {
                using (con = new SqlConnection(connectString))
                {
                    con.Open();
                    var cmd = con.CreateCommand();
                    cmd.CommandTimeout = commandTimeout;
                    cmd.CommandText = result.Sql;

                    // All rows returned by the reader are loaded into the result's DataTable
                    // before AssignSingleResult runs.
                    result.Data.Load(cmd.ExecuteReader());
                    result.AssignSingleResult();
                    result.Ok = true;
                }
            }
            catch (Exception ex)
            {
                // On failure the returned result carries the exception but not the SQL text.
                result = new CUSTUtility.Core.SqlResult(ex, null);
            }
            finally
            {
                con?.Close();
            }

            return result;
        }

        /// <summary>
        /// Same connection handling as LoadRemoteSqlTable, but runs a non-query statement and
        /// returns no rows.
        /// </summary>
        public static CUSTUtility.Core.SqlResult UpdateRemoteSqlTable(string connectString, int commandTimeout, string sql, params object[] args)
        {
            var result = new CUSTUtility.Core.SqlResult(new DataTable(), null)
            {
                Sql = args.Length < 1 ? sql : string.Format(sql, args),
            };

            SqlConnection con = null;
            try
            {
                using (con = new SqlConnection(connectString))
                {
                    con.Open();
                    var cmd = con.CreateCommand();
                    cmd.CommandTimeout = commandTimeout;
                    cmd.CommandText = result.Sql;

                    // SingleResult receives the affected-row count that ExecuteNonQuery reports.
                    result.SingleResult = cmd.ExecuteNonQuery();
                    result.Ok = true;
                }
            }
            catch (Exception ex)
            {
                result = new CUSTUtility.Core.SqlResult(ex, null);
            }
            finally
            {
                con?.Close();
            }

            return result;
        }

        #endregion

        public static bool StoredProcedureExists(string name)
        {
            // Single quotes in the name are doubled before it goes into the literal. Sysobjects
            // rows of type 'P' are stored procedures.
            var result = LoadSqlTable("SELECT name FROM sysobjects WHERE type='P' AND name='" + (name ?? "").Replace("'", "''") + "'");
            return result.Ok && result.Data.Rows.Count > 0;
        }


        /// <summary>
        /// Reads one value from the first row of a class fragment with the given ID. When there is
        /// no row, it returns the _dbNullValue value.
        /// </summary>
        public static object GetValue(string className, string asql, Guid fragmentId)
        {
            var dbNull = _dbNullValue;
            // If asql names an attribute of the class, it is bracketed as a column. Otherwise it
            // is used as a column expression.
            if (SPSDataEngineSchemaReader.ClassHasAttribute(className, asql)) asql = "[" + asql + "]";

            var report = new FragmentRequestReport(SPSDataEngineSchemaReader.ClassGetIDFromName(className), asql + " AS [Result]")
            {
                Where = "[ID] = '" + fragmentId.ToString() + "'",
                TopClause = 1
            };
            report.Load();

            var dt = report.DataSet.Tables[0];
            foreach (DataRow dr in dt.Rows)
            {
                // Returns from inside the loop, so only the first row is ever read.
                return dr["Result"];
            }

            return dbNull;
        }

        /// <summary>
        /// Same as the fragment-id overload, but filters by an optional raw where clause instead of
        /// an ID.
        /// </summary>
        public static object GetValue(string className, string asql, string whereClause = null)
        {
            var dbNull = _dbNullValue;
            if (SPSDataEngineSchemaReader.ClassHasAttribute(className, asql)) asql = "[" + asql + "]";

            var report = new FragmentRequestReport(SPSDataEngineSchemaReader.ClassGetIDFromName(className), asql + " AS [Result]") { TopClause = 1 };
            if (!string.IsNullOrEmpty(whereClause)) report.Where = whereClause;
            report.Load();

            var dt = report.DataSet.Tables[0];
            foreach (DataRow dr in dt.Rows)
            {
                return dr["Result"];
            }

            return dbNull;
        }

        /// <summary>
        /// Unlike the other overloads, a database null inside the row is also mapped. It becomes
        /// null when dbNullToNull is true and _dbNullValue otherwise, just like the no-row case.
        /// </summary>
        public static object GetValue(string className, string asql, bool dbNullToNull, string whereClause = null)
        {
            if (SPSDataEngineSchemaReader.ClassHasAttribute(className, asql)) asql = "[" + asql + "]";

            var report = new FragmentRequestReport(SPSDataEngineSchemaReader.ClassGetIDFromName(className), asql + " AS [Result]") { TopClause = 1 };
            if (!string.IsNullOrEmpty(whereClause)) report.Where = whereClause;
            report.Load();

            var dt = report.DataSet.Tables[0];
            foreach (DataRow dr in dt.Rows)
            {
                if (dr.IsNull("Result")) return dbNullToNull ? null : _dbNullValue;
                return dr["Result"];
            }

            return dbNullToNull ? null : _dbNullValue;
        }

        public static Guid? O2F(this Guid objectId, string className)
        {
            // Maps an object id to the ID of its fragment in the class. The 'as Guid?' cast yields
            // null when no row matches or the value is not a Guid.
            return DataLayerUtils.GetValue(className, "ID", true, "[Expression-ObjectID]='" + objectId.ToString() + "'") as Guid?;
        }

        public static Guid? F2O(this Guid fragmentId, string className)
        {
            // Reverse of O2F: reads the Expression-ObjectID of the fragment with the given ID.
            return DataLayerUtils.GetValue(className, "Expression-ObjectID", true, "[ID]='" + fragmentId.ToString() + "'") as Guid?;
        }

        /// <summary>
        /// Checks for the object in the base data definition of its type, fetching only the ID
        /// column.
        /// </summary>
        public static bool ObjectExists(Guid typeId, Guid objectId)
        {
            var type = SPSDataEngineSchemaReader.ObjectTypes[typeId];
            var dt = FragmentRequestBase.SimpleLoad(type.BaseDataDefinition.ID, "[ID]", "[ID]='" + objectId.ToString() + "'");
            return dt.Rows.Count > 0;
        }

        public static string GetClassDisplayExpression(this ObjectClass spsClass, bool reload = false, bool sv = false)
        {
            return spsClass == null ? null : GetClassDisplayExpression(spsClass.Name, reload, sv);
        }

        public static string GetClassDisplayExpression(this SPSClass spsClass, bool reload = false, bool sv = false)
        {
            return spsClass == null ? null : GetClassDisplayExpression(spsClass.Name, reload, sv);
        }

        /// <summary>
        /// The result is validated and cached per class. The sv flag first tries
        /// SvDisplayExpression, then falls back to DisplayExpression.
        /// </summary>
        public static string GetClassDisplayExpression(string className, bool reload = false, bool sv = false)
        {
            if (string.IsNullOrWhiteSpace(className)) return null;

            var result = "";
            // Results for sv and non-sv are cached under separate keys per class.
            var cacheKey = sv ? className + "|sv" : className;
            // A cache hit returns the stored expression at once, unless reload forces a lookup.
            if (reload || !_classDisplayExpressions.TryGetValue(cacheKey, out result))
            {
                var cls = SPSDataEngineSchemaReader.ObjectClasses[className];
                if (cls != null)
                {
                    // For enumerations, a matching PickupCorrection's DisplayStringColumn wins.
                    // Without one, the class's DisplayExpression meta info is used, or the literal
                    // "DisplayString" when that is empty.
                    if (cls.ClassType == ObjectClassType.Enumeration) // Enumeration Display-Expression patching: Ticket 908328
                    {
                        result = PickupCorrection.Find(cls.Name, out var pickup) ? pickup.DisplayStringColumn : Strings.Coalesce(new[] { SPSDataEngineSchemaReader.ClassGetMetaInfo(cls.Name, "DisplayExpression"), "DisplayString" });
                    }
                    else
                    {
                        if (sv) result = SPSDataEngineSchemaReader.ClassGetMetaInfo(cls.Name, "SvDisplayExpression");
                        if (!sv || string.IsNullOrWhiteSpace(result)) result = SPSDataEngineSchemaReader.ClassGetMetaInfo(cls.Name, "DisplayExpression");
                    }

                    // A suggested default is returned when no expression was found, but it is
                    // neither validated nor cached.
                    if (string.IsNullOrWhiteSpace(result))
                    {
                        var metaInfoSuggestion = MetaInfoValueDefaults.DisplayExpressionSvSuggestion(cls.Name);
                        if (!string.IsNullOrWhiteSpace(metaInfoSuggestion)) result = metaInfoSuggestion;
                    }
                    else
                    {
                        try
                        { 
                            // The expression is cached only after it parses as a column of the
                            // class. If parsing fails, the method returns null and nothing is
                            // cached.
                            ColumnExpressionParser.Validate(cls.ID, result + " AS DisplayValue");
                            _classDisplayExpressions[cacheKey] = result;
                        }
                        catch (Exception) { return null; }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Same resolution as GetClassDisplayExpression, but it also returns the PickupCorrection
        /// used. pickup stays null on a cache hit and for non-enumeration classes.
        /// </summary>
        public static GenericResult<string, PickupCorrection> LoadClassDisplayExpression(this ObjectClass cls, bool reload = false, bool sv = false)
        {
            PickupCorrection pickup = null;
            var result = "";
            // A null class skips the lookup and yields an unsuccessful result with an empty
            // string.
            if (cls != null && (reload || !_classDisplayExpressions.TryGetValue(sv ? cls.Name + "|sv" : cls.Name, out result)))
            {
                if (cls.ClassType == ObjectClassType.Enumeration) // Enumeration Display-Expression patching: Ticket 908328
                {
                    result = PickupCorrection.Find(cls.Name, out pickup) ? pickup.DisplayStringColumn : Strings.Coalesce(new[] { SPSDataEngineSchemaReader.ClassGetMetaInfo(cls.Name, "DisplayExpression"), "DisplayString" });
                }
                else
                {
                    if (sv) result = SPSDataEngineSchemaReader.ClassGetMetaInfo(cls.Name, "SvDisplayExpression");
                    if (!sv || string.IsNullOrWhiteSpace(result)) result = SPSDataEngineSchemaReader.ClassGetMetaInfo(cls.Name, "DisplayExpression");
                }

                if (string.IsNullOrWhiteSpace(result))
                {
                    var metaInfoSuggestion = MetaInfoValueDefaults.DisplayExpressionSvSuggestion(cls.Name);
                    if (!string.IsNullOrWhiteSpace(metaInfoSuggestion)) result = metaInfoSuggestion;
                }
                else
                {
                    try
                    {
                        ColumnExpressionParser.Validate(cls.ID, result + " AS DisplayValue");
                        _classDisplayExpressions[sv ? cls.Name + "|sv" : cls.Name] = result;
                    }
                    catch (Exception) { result = ""; }
                }
            }

            // Success means only that a non-blank expression was found or suggested, not that it
            // was validated.
            return new GenericResult<string, PickupCorrection>(!string.IsNullOrWhiteSpace(result), result, pickup, null);
        }

        public static string GetTypeDisplayExpression(this SPSType type, bool reload = false)
        {
            // Resolves by type name with sv off.
            return GetTypeDisplayExpression(type.Name, reload);
        }

        public static string GetTypeDisplayExpression(this ObjectType type, bool reload = false)
        {
            return GetTypeDisplayExpression(type.Name, reload);
        }

        public static string GetTypeDisplayExpression(string typeName, bool reload = false)
        {
            return GetTypeDisplayExpression(typeName, reload, false);
        }

        /// <summary>
        /// Expressions are cached by type name only after they pass validation, and the cached
        /// value is returned on later calls.
        /// </summary>
        public static string GetTypeDisplayExpression(string typeName, bool reload, bool sv)
        {
            var result = "";
            if (reload || !_typeDisplayExpressions.TryGetValue(typeName, out result))
            {
                if (sv) result = SPSDataEngineSchemaReader.TypeGetMetaInfo(typeName, "SvDisplayExpression");
                if (!sv || string.IsNullOrWhiteSpace(result)) result = SPSDataEngineSchemaReader.TypeGetMetaInfo(typeName, "DisplayExpression");

                if (!string.IsNullOrEmpty(result))
                {
                    // A valid expression is cached and returned immediately. A failing one is only
                    // logged, and the method goes on to the suggested default.
                    try { ColumnExpressionParser.Validate(SPSDataEngineSchemaReader.ClassGetIDFromName(typeName), result + " AS DisplayValue"); _typeDisplayExpressions[typeName] = result; return result; }
                    catch (Exception ex) { LoggerSingleton.CoreLogger.Debug("Display-Expression could not be loaded for " + typeName, ex); }
                }

                var metaInfoSuggestion = MetaInfoValueDefaults.GetSuggestion("DisplayExpression", typeName, null);
                // A suggestion found here is returned as is, without caching or validation.
                if (metaInfoSuggestion != null) return metaInfoSuggestion.Value;
            }

            return result;
        }

        /// <summary>
        /// Builds a readable label for an object. The default is the type's DisplayName plus the
        /// object id, replaced by the display-expression value when one can be evaluated.
        /// </summary>
        public static string GetDisplayExpressionValue(SPSObject obj)
        {
            if (obj == null || obj.IsEmpty) return null;

            var type = SPSDataEngineSchemaReader.TypeExists(obj.TypeID) ? SPSDataEngineSchemaReader.ObjectTypes[obj.TypeID] : null;
            // Unknown types get just the object id as their label.
            if (type == null) return obj.ObjectID.ToString(); // No more information available

            // reload is true, so the type's display expression is re-read from meta info on every
            // call.
            var displayExpression = GetTypeDisplayExpression(type, true);
            var result = type.DisplayName + " " + obj.ObjectID.ToString();
            if (!string.IsNullOrEmpty(displayExpression))
            {
                // Custom Columns Expression
                var expression = $"({displayExpression}) AS [DisplayExpression]";
                try
                {
                    // Simple types are queried through their schema object class. Other types use
                    // the class that has the same name as the type.
                    var classId = type.IsSimpleType() ? type.SchemaObjectClass.ID : SPSDataEngineSchemaReader.ClassGetIDFromName(type.Name);
                    var report = new FragmentRequestReport(classId, expression) { Where = $"[ID] = '{obj.ObjectID}'" };
                    report.Load();

                    var dt = report.DataSet.Tables[0];
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Null values keep the default label. If several rows come back, the last
                        // non-null one wins.
                        if (!dr.IsNull("DisplayExpression")) result = dr["DisplayExpression"].ToString();
                    }
                }
                catch (Exception) { }
            }

            return result;
        }

        public static string GetDisplayExpressionValue(string className, Guid fragmentId)
        {
            var l = GetDisplayExpressionValues(className, fragmentId);
            // Falls back to the class name plus the fragment id when no value was returned for
            // that id.
            if (l.ContainsKey(fragmentId)) return l[fragmentId];
            return className + " " + fragmentId.ToString(); // No more information available
        }

        public static Dictionary<Guid, string> GetDisplayExpressionValues(string className, params Guid[] fragmentIds)
        {
            // Forwards the ids with null as the second argument.
            return GetDisplayExpressionValues(className, null, fragmentIds);
        }
    }
}
