/*
 * Accepts SaaS application and usage records from an external monitoring source, stores them in
 * the database, deletes them by source identifier, sends state and portfolio-type changes out as
 * events, and purges stale usages. Imports turn each batch into DataTables whose columns line up
 * with temporary tables. They then run a list of create-temp-table, bulk-copy and upsert actions
 * through ExecuteInTransaction, retried by DataLayerHelper. Every public operation except Activate
 * and RemoveExpiredApplicationUsages first checks the integration certificate. Activate starts a
 * background task that removes expired usages and then resynchronizes usages with their
 * applications, and the lazily read CommandTimeout is shared by the upserts and that
 * synchronization.
 */
using Valnonex.Common;
using Valnonex.Contracts.Common.Data;
using Valnonex.Contracts.Common.Services;
using Valnonex.Contracts.LicenseManagement.DataContracts;
using Valnonex.Contracts.LicenseManagement.ServiceContracts;
using Valnonex.Hosting.Contracts.DependencyResolver;
using Valnonex.Integration.Aurora.General;
using Valnonex.LicenseManager.BizLogic.Helpers;
using Valnonex.LicenseManager.BizLogic.Helpers.Queries;
using Valnonex.Resources;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using talnerex.LicenseManager.BizLogic;
using talnerex.LicenseManager.BizLogic.Components.Utility;
using talnerex.LicenseManager.BizLogic.Components;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Command;
using talnerex.SPS.Utility.GlobalConfiguration;

namespace Valnonex.LicenseManager.BizLogic.Services
{
    /// <summary>
    /// Implements IActivatable as well as the SaaS contract, so the host can call Activate; all
    /// dependencies are taken from the service locator when an instance is created rather than
    /// passed in.
    /// </summary>
    public class SaaSManagementService : ISaaSManagementService, IActivatable
    {
        /// <summary>
        /// Name handed to the licensing provider by ValidateViiioIntegrationCertificate; every
        /// guarded operation depends on this exact name being licensed.
        /// </summary>
        private const string _viioCertificateName = "ViioIntegration";

        /// <summary>
        /// Timeout for the upsert procedures and the usage synchronization, read from configuration
        /// on first access and then cached; the temp-table creation steps use a fixed 30 instead.
        /// </summary>
        private int CommandTimeout
        {
            get
            {
                // A negative value means the setting has not been read yet, which is the state the
                // field starts in.
                if (_commandTimeout < 0)
                {
                    // 600 is the fallback passed to GetInt for when the key is not configured.
                    _commandTimeout = _configurationHelper.GetInt("Valnonex.SaaSManagementService-sqlCommandTimeOut", 600);
                }
                return _commandTimeout;
            }
        }

        /// <summary>
        /// Field initializers run at construction, so the service locator must already be set up
        /// when this class is instantiated.
        /// </summary>
        private readonly IDirectDataProvider _directDataProvider = Hosting.Contracts.DependencyResolver.ServiceLocator.Current.GetInstance<IDirectDataProvider>();
        private readonly IConfigurationProvider _configurationHelper = Hosting.Contracts.DependencyResolver.ServiceLocator.Current.GetInstance<IConfigurationProvider>();
        /// <summary>
        /// Used only by TrySendUpdateEvent to publish application change events.
        /// </summary>
        private readonly IAuroraConfigService _torrebexService = Hosting.Contracts.DependencyResolver.ServiceLocator.Current.GetInstance<IAuroraConfigService>();

        /// <summary>
        /// -1 is the marker CommandTimeout checks before loading the configured value.
        /// </summary>
        private int _commandTimeout = -1;

        public SaaSManagementService()
        {
        }

        /// <summary>
        /// Runs the cleanup on a thread-pool task and returns at once, so activation does not wait
        /// on database work. Expired usages are deleted before synchronization, so only surviving
        /// usages are synchronized. An exception from the deletion ends the task before
        /// synchronization runs, and since the task is not awaited, nothing here reports it.
        /// </summary>
        public void Activate()
        {
            Task.Run(() =>
            {
                RemoveExpiredApplicationUsages();
                SynchronizeApplicationUsages();
            });
        }

        /// <summary>
        /// Imports SaaS applications from external monitoring tool by their data.
        /// If application already exists it will be updated with new data.
        /// </summary>
        /// <param name="apps">The collection of <see cref="SaaSApplicationRecord"/> with data to import.</param>
        public void ImportApplications(IEnumerable<SaaSApplicationRecord> apps)
        {
            try
            {
                LogHelper.LogDebug("Starting SaaS applications import");
                // Licensing is enforced before the argument checks, so an unlicensed caller is
                // refused even when passing null.
                ValidateViiioIntegrationCertificate();

                if (apps == null)
                {
                    throw new ArgumentNullException("apps", "Applications collection cannot be null");
                }

                // Materializing once stops the three table builders from each enumerating a lazy
                // source and supplies the count used in the log lines.
                var appsList = apps.ToList();
                // An empty batch returns before any table is built, so no transaction or temporary
                // table is created.
                if (appsList.Count == 0)
                {
                    LogHelper.LogDebug("No applications to import");
                    return;
                }

                LogHelper.LogDebug($"Importing {appsList.Count} SaaS applications");
                
                // All three tables are built from the same list: one row per application, one per
                // source of each application, and one per monthly user statistic, the last two
                // keyed by the application's ID.
                DataTable importAppTable = GetApplicationsData(appsList);
                // Each table is named after the '#' local temporary table its rows are copied
                // into; such tables exist only on the connection that created them, which is why
                // every action receives the same connection and transaction.
                importAppTable.TableName = "#SaasApplicationsImportTempTable";

                DataTable importSourcesTable = GetSourcesData(appsList);
                importSourcesTable.TableName = "#SaasSourcesImportTempTable";

                DataTable importUsersStatTable = GetUsersStatData(appsList);
                importUsersStatTable.TableName = "#SaasUsersStatImportTempTable";

                var importActions = GetImportApplicationsQueryActions(importAppTable, importSourcesTable, importUsersStatTable);
                
                // All actions go to one ExecuteInTransaction call, which supplies the shared
                // connection and transaction; a retry, made with the arguments 3 and 10, reruns
                // the whole list, including temp-table creation.
                DataLayerHelper.ExecuteCommandWithRetry(
                    () => _directDataProvider.ExecuteInTransaction(importActions), 3, 10);

                LogHelper.LogDebug($"Successfully imported {appsList.Count} SaaS applications");
            }
            catch (ArgumentNullException ex)
            {
                // Only the null-collection error passes through unchanged, so callers can tell bad
                // input from other failures.
                LogHelper.LogError("Validation error during SaaS applications import: " + ex.Message);
                throw;
            }
            catch (Exception ex)
            {
                LogHelper.LogError("Error importing SaaS applications", ex);
                // Any other failure, such as a database error, is wrapped so callers see one
                // exception type, with the cause kept as InnerException.
                throw new InvalidOperationException("Failed to import SaaS applications. See inner exception for details.", ex);
            }
        }

        /// <summary>
        /// Imports SaaS application usage records from external monitoring tool by their data.
        /// If usage record already exists it will be updated with new data.
        /// </summary>
        /// <param name="usages">The collection of <see cref="SaaSApplicationUsageRecord"/> with data to import.</param>
        public void ImportApplicationUsages(IEnumerable<SaaSApplicationUsageRecord> usages)
        {
            try
            {
                LogHelper.LogDebug("Starting SaaS application usages import");
                // Same order as the application import: certificate, null check, then an early
                // return on an empty batch so no transaction is opened.
                ValidateViiioIntegrationCertificate();

                if (usages == null)
                {
                    throw new ArgumentNullException("usages", "Usages collection cannot be null");
                }

                var usagesList = usages.ToList();
                if (usagesList.Count == 0)
                {
                    LogHelper.LogDebug("No usages to import");
                    return;
                }

                LogHelper.LogDebug($"Importing {usagesList.Count} SaaS application usages");

                // Each usage becomes one row; its list of sources is flattened into a single
                // comma-separated string rather than a separate table.
                DataTable importUsagesTable = GetApplicationUsagesData(usagesList);
                importUsagesTable.TableName = "#SaasApplicationUsagesImportTempTable";

                var importActions = GetImportApplicationUsagesQueryActions(importUsagesTable);
                
                // Only three actions run here, so usages are upserted independently of any
                // application import, and a retry repeats all three.
                DataLayerHelper.ExecuteCommandWithRetry(
                    () => _directDataProvider.ExecuteInTransaction(importActions), 3, 10);

                LogHelper.LogDebug($"Successfully imported {usagesList.Count} SaaS application usages");
            }
            catch (ArgumentNullException ex)
            {
                LogHelper.LogError("Validation error during SaaS application usages import: " + ex.Message);
                throw;
            }
            catch (Exception ex)
            {
                LogHelper.LogError("Error importing SaaS application usages", ex);
                throw new InvalidOperationException("Failed to import SaaS application usages. See inner exception for details.", ex);
            }
        }

        /// <summary>
        /// Deletes the existing SaaS application by it's unique identifier.
        /// </summary>
        /// <param name="appId">The unique identifier of the SaaS application <see cref="SaaSApplicationRecord.ID"/></param>
        public void DeleteApplication(string appId)
        {
            try
            {
                LogHelper.LogDebug("Starting delete SaaS application with ID: " + appId);
                ValidateViiioIntegrationCertificate();

                if (string.IsNullOrWhiteSpace(appId))
                {
                    throw new ArgumentException("Application ID cannot be null or empty", "appId");
                }

                // The application is found by its external SourceID, not by object ID; the value
                // is passed through EncodeDbString because it sits inside a quoted filter string.
                // Only the object ID is selected, since that is all Delete needs to load each
                // object.
                DataTable dt = FragmentRequestBase.SimpleLoad(
                    DataSchemaHelper.SCIApplicationClassId,
                    $"[Expression-ObjectID] as ObjID",
                    $"SourceID='{ConvertHelper.EncodeDbString(appId)}'");

                // A missing application is logged as a warning and treated as success, so
                // repeating a delete for the same ID does not throw.
                if (dt == null || dt.Rows.Count == 0)
                {
                    LogHelper.LogWarning("SaaS application with ID '" + appId + "' not found");
                    return;
                }

                // If several stored objects share this SourceID, Delete removes each of them.
                Delete(dt, DataSchemaHelper.SCIApplicationTypeId);
                LogHelper.LogDebug("Successfully deleted SaaS application with ID: " + appId);
            }
            catch (ArgumentException ex)
            {
                // This catch also matches ArgumentNullException, since it derives from
                // ArgumentException, so both pass through unchanged while other failures are
                // wrapped below.
                LogHelper.LogError("Validation error during SaaS application deletion: " + ex.Message);
                throw;
            }
            catch (Exception ex)
            {
                LogHelper.LogError("Error deleting SaaS application with ID: " + appId, ex);
                throw new InvalidOperationException($"Failed to delete SaaS application with ID '{appId}'. See inner exception for details.", ex);
            }
        }

        /// <summary>
        /// Deletes the existing SaaS application usage by it's unique identifier.
        /// </summary>
        /// <param name="usageId">The unique identifier of the SaaS application usage to delete <see cref="SaaSApplicationUsageRecord.ID"/></param>
        public void DeleteApplicationUsage(string usageId)
        {
            try
            {
                LogHelper.LogDebug("Starting delete SaaS application usage with ID: " + usageId);
                ValidateViiioIntegrationCertificate();

                if (string.IsNullOrWhiteSpace(usageId))
                {
                    throw new ArgumentException("Usage ID cannot be null or empty", "usageId");
                }

                // Usages are matched on the usage base class by SourceID against the ID passed in,
                // and then deleted with the usage type identifier.
                DataTable dt = FragmentRequestBase.SimpleLoad(
                    DataSchemaHelper.SCIApplicationUsageClassBaseId, 
                    $"[Expression-ObjectID] as ObjID", 
                    $"SourceID='{ConvertHelper.EncodeDbString(usageId)}'");
                    
                if (dt == null || dt.Rows.Count == 0)
                {
                    LogHelper.LogWarning("SaaS application usage with ID '" + usageId + "' not found");
                    return;
                }

                Delete(dt, DataSchemaHelper.SCIApplicationUsageTypeId);
                LogHelper.LogDebug("Successfully deleted SaaS application usage with ID: " + usageId);
            }
            catch (ArgumentException ex)
            {
                // Unlike the application variant, this log call also passes the exception object
                // itself.
                LogHelper.LogError("Validation error during SaaS application usage deletion: " + ex.Message, ex);
                throw;
            }
            catch (Exception ex)
            {
                LogHelper.LogError("Error deleting SaaS application usage with ID: " + usageId, ex);
                throw new InvalidOperationException($"Failed to delete SaaS application usage with ID '{usageId}'. See inner exception for details.", ex);
            }
        }

        /// <summary>
        /// Deletes every usage whose LastUsed is at least the configured number of days before the
        /// database's current date. DATEDIFF counts day boundaries crossed, so with 30 configured,
        /// a usage last used late in the evening thirty calendar days ago is removed even though
        /// slightly under 30 full days have passed. A null LastUsed makes DATEDIFF return null, so
        /// such rows never match. This method has no certificate check and no error handling of its
        /// own.
        /// </summary>
        public void RemoveExpiredApplicationUsages()
        {
            var expirationDays = GlobalConfigurationProvider.Instance.LicenseManagementConfiguration.SaaSApplicationUsageExpirationDays;
            var deleteCommand = new DeleteQueryCommand(DataSchemaHelper.SCIApplicationUsageClassBaseId,
              $"DATEDIFF(day, LastUsed, getdate()) >= {expirationDays}");
            DataLayerHelper.ExecuteCommand(deleteCommand);
        }

        /// <summary>
        /// Selects the applications among the given object IDs whose portfolio type or state
        /// differs from the requested values, sends one update event per application, and writes
        /// the new values only after that application's event is accepted. Applications that
        /// already match are filtered out by the query, so no event is sent for them.
        /// </summary>
        public void UpdateApplications(SaaSApplicationUpdateRecord update)
        {
            // Called before the try block, so a licensing failure reaches the caller without being
            // wrapped in PandoraException.
            ValidateViiioIntegrationCertificate();
            // Text form of the IDs, used only in log messages; a null list is logged as 'null'.
            var objIdsParam = update.ObjectIDs != null ? string.Join(", ", update.ObjectIDs) : "null";
            try
            {
                LogHelper.LogDebug("Starting update of SaaS application with ObjIDs: " + objIdsParam);

                // ISNULL turns a stored null portfolio type into -1, and a null requested type is
                // also sent as -1, so "no type" on both sides compares equal. Example: stored null
                // and requested null give -1<>-1, which is false, so only a state difference
                // selects the row; stored 2 and requested null give 2<>-1, which is true. The
                // object ID comes from UsedInTypeSCIApplicationType, aliased as ObjID.
                var dt = FragmentRequestBase.SimpleLoad(
                    DataSchemaHelper.SCIApplicationClassId, 
                    "UsedInTypeSCIApplicationType as ObjID, ApplicationSourceID", 
                    $@"{DataLayerHelper.BuildInCondition("UsedInTypeSCIApplicationType", update.ObjectIDs)} 
						AND (ISNULL(PortfolioType, -1)<>{(update.PortfolioType.HasValue ? update.PortfolioType.Value : -1)}
								OR T(SPSCommonClassBase).State<>{update.State})");
                // No rows means the listed applications already hold the requested values or the
                // IDs do not exist; either way nothing is sent or written.
                if (dt == null || dt.Rows.Count == 0)
                {
                    LogHelper.LogDebug("No SaaS applications found for update with ObjIDs: " + objIdsParam);
                    return;
                }
                // Both values are converted once for all rows; an undefined state number, or a
                // portfolio type without exactly one pickup match, becomes null in the event.
                var state = ParseStateToString(update.State);
                var portfolioType = ParsePortfolioTypeToString(update.PortfolioType);

                foreach (DataRow row in dt.Rows)
                {
                    // Both casts require non-null values in the row; a DBNull in either column
                    // throws InvalidCastException.
                    var id = (Guid)row["ObjID"];
                    var applicationSourceID = (string)row["ApplicationSourceID"];

                    // The event is sent before the database write, so a rejected event stops the
                    // loop with PandoraException and leaves this row and later rows unchanged,
                    // while rows already handled keep their update because each UpdateApplication
                    // runs its own command.
                    var sendEventResult = TrySendUpdateEvent(applicationSourceID, state, portfolioType);
                    if (!sendEventResult)
                    {
                        throw new PandoraException(
                            GRM.GetString(GetType(), "SendEvent.Error"));
                    }
                    LogHelper.LogDebug("Successfully sent update event for SaaS application ID: " + applicationSourceID);

                    // Uses the object ID from the query, while its own log messages show
                    // update.SourceID.
                    UpdateApplication(id, update);
                }
                LogHelper.LogDebug("Successfully updated SaaS application with ObjIDs: " + objIdsParam);
            }
            catch (PandoraException)
            {
                // The PandoraException from a rejected event is rethrown as is, so its message is
                // not replaced by the general update error.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure, including the InvalidOperationException from
                // UpdateApplication, is wrapped below with a localized message from GRM.
                LogHelper.LogError("Error updating SaaS application with ObjIDs: " + objIdsParam, ex);
                throw new PandoraException(
                    GRM.GetString(GetType(), "Update.Error"), ex);
            }
        }

        /// <summary>
        /// Loads each object by type ID and row ObjID and deletes it one at a time; no shared
        /// transaction is opened here, so a failure partway through leaves the earlier rows
        /// deleted.
        /// </summary>
        private void Delete(DataTable dataToRemove, Guid typeId)
        {
            if (dataToRemove == null)
                return;

            foreach (DataRow dr in dataToRemove.Rows)
            {
                // The cast requires ObjID to be a non-null Guid in every row.
                var obj = ObjectRequest.GetSPSObject(typeId, (Guid)dr["ObjID"]);
                obj.Delete();
            }
        }

        /// <summary>
        /// Builds nine steps in a fixed order: for applications, then sources, then user
        /// statistics, it creates the temp table, bulk-copies the rows into it and runs the upsert.
        /// Each bulk copy needs its temp table to exist first, so reordering within a group would
        /// break it.
        /// </summary>
        private List<Action<DbConnection, DbTransaction>> GetImportApplicationsQueryActions(DataTable importAppTable, DataTable importSourcesTable, DataTable importUsersStatTable)
        {
            var importActions = new List<Action<DbConnection, DbTransaction>>
            {
                // create temporary table
                (conn, trans) => _directDataProvider.ExecuteQuery(ImportSaaSApplicationsQueries.CreateSaaSApplicationsImportTempTableQuery, conn, trans, commandTimeout: 30),
                // bulk copy data
                (conn, trans) => _directDataProvider.BulkCopy(importAppTable, conn, trans),
                // upsert
                (conn, trans) => _directDataProvider.ExecuteQuery(ImportSaaSApplicationsQueries.ExecuteSaaSApplicationsUpsertSP, conn, trans, commandTimeout: CommandTimeout),

                // create temporary table
                (conn, trans) => _directDataProvider.ExecuteQuery(ImportSaaSApplicationsQueries.CreateSaaSSourcesImportTempTableQuery, conn, trans, commandTimeout: 30),
                // bulk copy data
                (conn, trans) => _directDataProvider.BulkCopy(importSourcesTable, conn, trans),
                // upsert
                (conn, trans) => _directDataProvider.ExecuteQuery(ImportSaaSApplicationsQueries.ExecuteSaaSSourcesUpsertSP, conn, trans, commandTimeout: CommandTimeout),

                // create temporary table
                (conn, trans) => _directDataProvider.ExecuteQuery(ImportSaaSApplicationsQueries.CreateSaaSUsersStatImportTempTableQuery, conn, trans, commandTimeout: 30),
                // bulk copy data
                (conn, trans) => _directDataProvider.BulkCopy(importUsersStatTable, conn, trans),
                // upsert
                (conn, trans) => _directDataProvider.ExecuteQuery(ImportSaaSApplicationsQueries.ExecuteSaaSUsersStatUpsertSP, conn, trans, commandTimeout: CommandTimeout)
            };
            return importActions;
        }

        /// <summary>
        /// Same three-step pattern for usages: create the temp table with a fixed 30 timeout, bulk
        /// copy, then upsert with the configurable CommandTimeout.
        /// </summary>
        private List<Action<DbConnection, DbTransaction>> GetImportApplicationUsagesQueryActions(DataTable importUsagesTable)
        {
            var importActions = new List<Action<DbConnection, DbTransaction>>
            {
                // create temporary table
                (conn, trans) => _directDataProvider.ExecuteQuery(ImportSaaSApplicationsQueries.CreateSaaSApplicationUsagesImportTempTableQuery, conn, trans, commandTimeout: 30),
                // bulk copy data
                (conn, trans) => _directDataProvider.BulkCopy(importUsagesTable, conn, trans),
                // upsert
                (conn, trans) => _directDataProvider.ExecuteQuery(ImportSaaSApplicationsQueries.ExecuteSaaSApplicationUsagesUpsertSP, conn, trans, commandTimeout: CommandTimeout)
            };
            return importActions;
        }

        /// <summary>
        /// Values are added by position, so the column order here must match the Rows.Add argument
        /// order below. ID and ObjID are always DBNull, and IsNew is always false.
        /// </summary>
        private DataTable GetApplicationsData(IEnumerable<SaaSApplicationRecord> apps)
        {
            var dataTable = new DataTable("SaaSApplications");
            
            // Add columns matching SaaSApplicationRecord
            dataTable.Columns.Add("ID", typeof(Guid));
            dataTable.Columns.Add("ObjID", typeof(Guid));
            dataTable.Columns.Add("SourceTool", typeof(string));
            // The record's ID is stored as SourceID and its SourceID as ApplicationSourceID,
            // whereas the sources and statistics tables put the record's ID into their
            // ApplicationSourceID column.
            dataTable.Columns.Add("SourceID", typeof(string));
            dataTable.Columns.Add("ApplicationSourceID", typeof(string));
            dataTable.Columns.Add("Name", typeof(string));
            dataTable.Columns.Add("Publisher", typeof(string));
            dataTable.Columns.Add("Category", typeof(string));
            // Typed int, but receives DBNull when the pickup lookup in ParsePortfolioTypeToInt
            // finds no unique match.
            dataTable.Columns.Add("PortfolioType", typeof(int));
            dataTable.Columns.Add("Users", typeof(int));
            dataTable.Columns.Add("ActiveUsers", typeof(int));
            dataTable.Columns.Add("LastUsed", typeof(DateTime));
            dataTable.Columns.Add("DiscoveredAt", typeof(DateTime));
            dataTable.Columns.Add("Description", typeof(string));
            dataTable.Columns.Add("HomePageUrl", typeof(string));
            dataTable.Columns.Add("AboutUrl", typeof(string));
            dataTable.Columns.Add("SecurityUrl", typeof(string));
            dataTable.Columns.Add("GDPRUrl", typeof(string));
            dataTable.Columns.Add("PricingPageUrl", typeof(string));
            dataTable.Columns.Add("TermsOfServiceUrl", typeof(string));
            dataTable.Columns.Add("PrivacyPolicyUrl", typeof(string));
            dataTable.Columns.Add("CookiePolicyUrl", typeof(string));
            dataTable.Columns.Add("IsNew", typeof(bool));
            dataTable.Columns.Add("State", typeof(int));

            foreach (var app in apps)
            {
                // Text fields are truncated to the lengths shown, while Description is copied
                // whole; nullable dates become DBNull, and Users and ActiveUsers are copied
                // unchanged.
                dataTable.Rows.Add(
                    DBNull.Value,
                    DBNull.Value,
                    ConvertHelper.TruncateString(app.SourceTool, 100),
                    ConvertHelper.TruncateString(app.ID, 100),
                    ConvertHelper.TruncateString(app.SourceID, 100),
                    ConvertHelper.TruncateString(app.Name, 500),
                    ConvertHelper.TruncateString(app.Publisher, 200),
                    ConvertHelper.TruncateString(app.Category, 200),
                    ParsePortfolioTypeToInt(app.PortfolioType),
                    app.Users,
                    app.ActiveUsers,
                    app.LastUsed ?? (object)DBNull.Value,
                    app.DiscoveredAt ?? (object)DBNull.Value,
                    app.Description,
                    ConvertHelper.TruncateString(app.Website, 500),
                    ConvertHelper.TruncateString(app.About, 500),
                    ConvertHelper.TruncateString(app.Security, 500),
                    ConvertHelper.TruncateString(app.Gdpr, 500),
                    ConvertHelper.TruncateString(app.Pricing, 500),
                    ConvertHelper.TruncateString(app.Terms, 500),
                    ConvertHelper.TruncateString(app.Privacy, 500),
                    ConvertHelper.TruncateString(app.Cookies, 500),
                    false,
                    ParseStateToInt(app.State)
                );
            }

            return dataTable;
        }

        /// <summary>
        /// Adds one row per source per application; a null application or one with null or empty
        /// Sources adds nothing, and a table with no rows is still returned and bulk-copied.
        /// </summary>
        private DataTable GetSourcesData(IEnumerable<SaaSApplicationRecord> apps)
        {
            var dataTable = new DataTable("SaaSSources");
            dataTable.Columns.Add("ApplicationSourceID", typeof(string));
            dataTable.Columns.Add("Source", typeof(string));
            dataTable.Columns.Add("LastUsed", typeof(DateTime));

            foreach (var app in apps)
            {
                if (app?.Sources != null && app.Sources.Count > 0)
                {
                    foreach (var source in app.Sources)
                    {
                        dataTable.Rows.Add(
                            app.ID,
                            source.Source,
                            source.LastUsed ?? (object)DBNull.Value
                        );
                    }
                }
            }

            return dataTable;
        }

        /// <summary>
        /// Mirrors GetSourcesData for monthly user counts; a missing Month becomes DBNull while
        /// UsersCount is copied unchanged.
        /// </summary>
        private DataTable GetUsersStatData(IEnumerable<SaaSApplicationRecord> apps)
        {
            var dataTable = new DataTable("SaaSUsersStat");
            dataTable.Columns.Add("ApplicationSourceID", typeof(string));
            dataTable.Columns.Add("Month", typeof(DateTime));
            dataTable.Columns.Add("UsersCount", typeof(int));

            foreach (var app in apps)
            {
                if (app?.UsersStats != null && app.UsersStats.Count > 0)
                {
                    foreach (var stat in app.UsersStats)
                    {
                        dataTable.Rows.Add(
                            app.ID,
                            stat.Month ?? (object)DBNull.Value,
                            stat.UsersCount
                        );
                    }
                }
            }

            return dataTable;
        }

        /// <summary>
        /// Example: sources A and B become the string "A, B", and no sources give an empty string
        /// rather than DBNull. The usage ID, application and user SourceID are copied without
        /// truncation.
        /// </summary>
        private DataTable GetApplicationUsagesData(IEnumerable<SaaSApplicationUsageRecord> usages)
        {
            var dataTable = new DataTable("SaaSApplicationUsages");
            
            // Add columns matching SaaSApplicationUsageRecord
            dataTable.Columns.Add("UsageID", typeof(string));
            dataTable.Columns.Add("ApplicationSourceID", typeof(string));
            dataTable.Columns.Add("UserSourceID", typeof(string));
            dataTable.Columns.Add("UserName", typeof(string));
            dataTable.Columns.Add("UserEmail", typeof(string));
            dataTable.Columns.Add("Department", typeof(string));
            dataTable.Columns.Add("Country", typeof(string));
            dataTable.Columns.Add("Sources", typeof(string));
            dataTable.Columns.Add("LastActivity", typeof(DateTime));

            foreach (var usage in usages)
            {
                var sourcesString = usage.Sources != null && usage.Sources.Count > 0
                    ? string.Join(", ", usage.Sources.Select(s => s.Source))
                    : string.Empty;

                dataTable.Rows.Add(
                    usage.ID,
                    usage.Application,
                    usage.SourceID,
                    ConvertHelper.TruncateString(usage.Name, 100),
                    ConvertHelper.TruncateString(usage.Email, 100),
                    ConvertHelper.TruncateString(usage.Department, 200),
                    ConvertHelper.TruncateString(usage.Country, 100),
                    sourcesString,
                    usage.LastActivity ?? (object)DBNull.Value
                );
            }

            return dataTable;
        }

        /// <summary>
        /// Maps free-text state to the enum and never throws: blank input and unrecognized text
        /// fall back to Discovered. Enum parsing runs first with spaces removed and case ignored,
        /// so "in review" already matches InReview there. The switch then handles underscore forms
        /// such as "IN_REVIEW" and the aliases, where ACTIVE maps to Sanctioned and INACTIVE to
        /// Archived. Numeric text is also accepted by Enum.TryParse and returned as that number
        /// even if no member has it.
        /// </summary>
        private int ParseStateToInt(string state)
        {
            if (string.IsNullOrWhiteSpace(state))
                return (int)SaaSApplicationState.Discovered;

            // Try enum parsing first
            if (Enum.TryParse<SaaSApplicationState>(state.Replace(" ", ""), true, out var enumResult))
            {
                return (int)enumResult;
            }

            // Fallback to string matching
            switch (state.Trim().ToUpperInvariant())
            {
                case "DISCOVERED":
                    return (int)SaaSApplicationState.Discovered;
                case "IN_REVIEW":
                case "IN REVIEW":
                case "INREVIEW":
                    return (int)SaaSApplicationState.InReview;
                case "BUSINESS_EVALUATION":
                case "BUSINESS EVAL":
                case "BUSINESSEVAL":
                    return (int)SaaSApplicationState.BusinessEvaluation;
                case "SANCTIONED":
                    return (int)SaaSApplicationState.Sanctioned;
                case "DISQUALIFIED":
                    return (int)SaaSApplicationState.Disqualified;
                case "DEPRECATED":
                    return (int)SaaSApplicationState.Deprecated;
                case "ARCHIVED":
                    return (int)SaaSApplicationState.Archived;
                case "ACTIVE":
                    return (int)SaaSApplicationState.Sanctioned;
                case "INACTIVE":
                    return (int)SaaSApplicationState.Archived;
                default:
                    return (int)SaaSApplicationState.Discovered;
            }
        }

        /// <summary>
        /// Returns the member name for a defined number and null otherwise; the name, such as
        /// "Sanctioned", is what the update event carries.
        /// </summary>
        private string ParseStateToString(int state)
        {
            if (Enum.IsDefined(typeof(SaaSApplicationState), state))
            {
                return Enum.GetName(typeof(SaaSApplicationState), state);
            }

            return null;
        }

        /// <summary>
        /// Returns the Value of the pickup entry whose SourceId equals the text; blank text, no
        /// match or several matches give DBNull, which is why the return type is object.
        /// </summary>
        private object ParsePortfolioTypeToInt(string portfolioType)
        {
            if (string.IsNullOrWhiteSpace(portfolioType)) 
                return DBNull.Value;

            // PrepareString is applied because the text is placed inside a quoted filter.
            var dt = PickupBroker.Instance.GetPickupAllDataTable("SCIApplicationPickupPortfolioType", "SourceId = '" + DataLayerHelper.PrepareString(portfolioType) + "'");
            if (dt.Rows.Count != 1)
                return DBNull.Value;

            // The cast requires Value to be stored as a boxed int.
            return (int)dt.Rows[0]["Value"];
        }

        /// <summary>
        /// Reverse of ParsePortfolioTypeToInt: finds the entry with this Value and returns its
        /// SourceId, or null when there is no value or not exactly one match.
        /// </summary>
        private string ParsePortfolioTypeToString(int? portfolioType)
        {
            if (!portfolioType.HasValue)
                return null;

            var dt = PickupBroker.Instance.GetPickupAllDataTable("SCIApplicationPickupPortfolioType", $"Value = {portfolioType.Value}");
            if (dt.Rows.Count != 1)
                return null;

            return (string)dt.Rows[0]["SourceId"];
        }

        /// <summary>
        /// Synchronizes application usage records with the parent applications to ensure consistency.
        /// </summary>
        private void SynchronizeApplicationUsages()
        {
            try
            {
                LogHelper.LogDebug("Synchronizing application usage records with parent applications");
                _directDataProvider.ExecuteQuery(ImportSaaSApplicationsQueries.SynchronizeApplicationUsagesQuery, commandTimeout: CommandTimeout);                
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so a failed synchronization never surfaces from
                // the background task started by Activate.
                LogHelper.LogError("Error synchronizing application usage records", ex);
            }
        }

        /// <summary>
        /// Writes PortfolioType on the application class and State on the common base class for the
        /// same object through one combined command. A missing portfolio type is written as NULL;
        /// for example, PortfolioType null and State 2 produce "NULL as PortfolioType" and "2 as
        /// State".
        /// </summary>
        private void UpdateApplication(Guid objId, SaaSApplicationUpdateRecord update)
        {
            try
            {
                LogHelper.LogDebug("Starting update of SaaS application with SourceID: " + update.SourceID);
                var applicationUpdateCommand = new UpdateQueryCommand(DataSchemaHelper.SCIApplicationClassId,
                    "PortfolioType",
                    $"{(update.PortfolioType.HasValue ? (object)update.PortfolioType.Value : "NULL")} as PortfolioType",
                    $"UsedInTypeSCIApplicationType = '{objId}'");

                var scaCommonBaseUpdateCommand = new UpdateQueryCommand(DataSchemaHelper.SPSCommonClassBaseId,
                    "State",
                    $"{update.State} as State",
                    $"UsedInType = '{objId}'");

                // Chaining the state update onto the application command lets the single
                // ExecuteCommand call below run both.
                applicationUpdateCommand.Add(scaCommonBaseUpdateCommand);

                DataLayerHelper.ExecuteCommand(applicationUpdateCommand);
                LogHelper.LogDebug("Successfully updated SaaS application with SourceID: " + update.SourceID);
            }
            catch (Exception ex)
            {
                LogHelper.LogError("Error updating SaaS application with SourceID: " + update.SourceID, ex);
                throw new InvalidOperationException($"Failed to update SaaS application with SourceID: '{update.SourceID}'. See inner exception for details.", ex);
            }
        }

        /// <summary>
        /// Builds an "applicationUpdated" event stamped with the current UTC time and returns the
        /// service's success flag. A null state or portfolio type is passed through as null.
        /// </summary>
        private bool TrySendUpdateEvent(string applicationId, string state, string portfolioType)
        {
            LogHelper.LogDebug("Sending update event for SaaS application ID: " + applicationId + ", State: " + state + ", PortfolioType: " + portfolioType);
            var saasEvent = new SaaSChangeEvent
            {
                EventType = "applicationUpdated",
                OccurredAt = DateTime.UtcNow,
                Data = new SaasChangeEventData
                {
                    SourceId = applicationId,
                    State = state,
                    PortfolioType = portfolioType
                }
            };
            return _torrebexService.SendSaaSEvent(saasEvent);
        }
        /// <summary>
        /// Throws CertificateInvalidException when the licensing provider does not report the named
        /// certificate as licensed. Callers run it before touching any data.
        /// </summary>
        private void ValidateViiioIntegrationCertificate()
        {
            var viioCertificateValid = talnerex.SPS.Licensing.Provider.Instance.IsLicensed(_viioCertificateName);
            if (!viioCertificateValid)
            {
                throw new talnerex.SPS.Licensing.CertificateInvalidException(
                    "Viio Integration certificate is not installed or expired. Please ensure the certificate is properly installed and valid.");
            }
        }
    }
}
