/*
 * Stores assignment groups, and their relations to devices and software packages, in a data layer
 * that holds each group as one object of a single type. That object spans a base class plus an
 * empirum-options class and a distribution-options class. Reads go through one column list joined
 * across all three classes, and each result row is mapped into a single domain object. Inserts and
 * updates fill the three class rows from that domain object and save them inside one transaction
 * scope. Deletes and relation cleanup run raw SQL scripts, while relation assignment goes through
 * a generic record repository that gets a before-copy of the record.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNet.OData.Query;
using Valnonex.Common;
using Valnonex.Hosting.Contracts;
using Valnonex.Persistence.Contracts;
using Valnonex.UEMConsole.Common.Add;
using Valnonex.UEMConsole.Common.Services;
using Valnonex.UEMConsole.Common.Models.Enums.ServiceStore;
using Valnonex.UEMConsole.Contracts.Entities;
using Valnonex.UEMConsole.Contracts.Services.ServiceStore;
using Valnonex.UEMConsole.BizLogic.Factories.Empirum;
using Valnonex.UEMConsole.Domain.Models;
using Valnonex.UEMConsole.Domain.Models.Empirum.AssignmentGroups;
using Valnonex.UEMConsole.Domain.Models.Empirum.AssignmentGroups.Enums;
using Valnonex.UEMConsole.Domain.Models.Enums;
using Newtonsoft.Json;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Command;
using talnerex.SPS.DataLayer.Security;
using talnerex.SPS.DataLayer.Transaction;

namespace Valnonex.UEMConsole.BizLogic.Services.ServiceStore
{
    /// <summary>
    /// Each async member runs its synchronous counterpart through Task.Factory.StartNew, so the
    /// same transaction and mapping rules apply to both.
    /// </summary>
    public class ServiceStoreAssignmentGroupService : IServiceStoreAssignmentGroupService
    {
        #region inner stuff.
        
        #region IDbProvider
        /// <summary>
        /// Used only for reads, through GetData with the shared column list and the row mapper.
        /// </summary>
        private IDbProvider _dbProvider;
        /// <summary>
        /// Supplies the repository that AssignDevices, AssignSoftwares and their unassign
        /// counterparts use to change a group's relations.
        /// </summary>
        private IGenericRecordRepositoryProvider _genericRecordRepositoryProvider;
        #endregion IDbProvider
        /// <summary>
        /// LoadDevices sends its device query through this service.
        /// </summary>
        private IServiceStoreDeviceService _serviceStoreDeviceService;

        #region SPS
        /// <summary>
        /// Base class of the group object; GetData queries it and Insert and Update take its row by
        /// this name.
        /// </summary>
        private const string ASSIGNMENTS_CLASS_BASE = "UEMGroupAssignmentClass";
        private const string ASSIGNMENT_EMPIRUM_OPTIONS = "UEMGroupEmpirumActionOptions";
        private const string ASSIGNMENTS_TYPE = "UEMGroupAssignmentType";
        private const string ASSIGNMENT_DISTRIBUTION_OPTIONS_CLASS = "UEMGroupDistributionOptions";
        #endregion SPS
        #region UEM relations

        /// <summary>
        /// The two relation tables are keyed by the base row's [ID], in the Computers and Services
        /// columns, rather than by the object ID; Delete relies on this.
        /// </summary>
        private const string ASSIGNMENTS_CLASS_BASE_RELATION_SPS_COMPUTER_CLASS_BASE = "[SchemaRelation-UEMGroupAssignmentClass2SPSComputerClassBase]";
        private const string ASSIGNMENTS_CLASS_BASE_RELATION_SPS_ARTICLE_CLASS_BASE = "[SchemaRelation-UEMGroupAssignmentClass2SPSArticleClassBase]";

        #endregion UEM relations

        /// <summary>
        /// Maps each logical column name to its select expression. The aliases on the right must
        /// match the DataRow keys read by MapRowToUEMAssignmentGroupDomain, or that mapping fails
        /// on the missing column.
        /// </summary>
        private static Dictionary<string, string> columns;
        /// <summary>
        /// Joins every select expression with ", " into the column list for GetData. The null check
        /// only matters before the static constructor has run.
        /// </summary>
        private static string Columns
        {
            get
            {
                if (columns == null) return null;
                return string.Join(", ", columns.Select(x => x.Value));
            }
        }

        private static string ColumnsWithoutId
        {
            get
            {
                if (columns == null) return null;
                return string.Join(", ", columns.Where(x => x.Key != "ID").Select(x => x.Value));
            }
        }

        /// <summary>
        /// Entries wrapped in T(...) name columns of the empirum-options and distribution-options
        /// classes, so a single query returns all three classes of a group in one row.
        /// </summary>
        static ServiceStoreAssignmentGroupService()
        {
            columns = new Dictionary<string, string>();
            columns.Add("ID", "[ID] AS ID");
            columns.Add("SysObjectId", "[Expression-ObjectID] AS SysObjectId");
            columns.Add("EmpirumId", "[EmpirumId] AS EmpirumId");
            columns.Add("Name", "Name AS Name");
            columns.Add("Description", "Description AS Description");
            columns.Add("Status", "Status AS Status");

            columns.Add("EmpirumOptionsId", $"T({ASSIGNMENT_EMPIRUM_OPTIONS}).ID as EmpirumOptionsId");
            columns.Add("Software", $"T({ASSIGNMENT_EMPIRUM_OPTIONS}).Software as Software");
            columns.Add("OS", $"T({ASSIGNMENT_EMPIRUM_OPTIONS}).OS as OS");
            columns.Add("PXE", $"T({ASSIGNMENT_EMPIRUM_OPTIONS}).PXE as PXE");

            columns.Add("DistributionOptionsId", $"T({ASSIGNMENT_DISTRIBUTION_OPTIONS_CLASS}).ID AS DistributionOptionsId");
            columns.Add("Commands", $"T({ASSIGNMENT_DISTRIBUTION_OPTIONS_CLASS}).Commands AS Commands");
            columns.Add("RolloutStart", $"T({ASSIGNMENT_DISTRIBUTION_OPTIONS_CLASS}).RolloutStart AS RolloutStart");
            columns.Add("RolloutStartmode", $"T({ASSIGNMENT_DISTRIBUTION_OPTIONS_CLASS}).RolloutStartmode AS RolloutStartmode");
            columns.Add("RolloutEnd", $"T({ASSIGNMENT_DISTRIBUTION_OPTIONS_CLASS}).RolloutEnd AS RolloutEnd");
            columns.Add("RolloutEndmode", $"T({ASSIGNMENT_DISTRIBUTION_OPTIONS_CLASS}).RolloutEndmode AS RolloutEndmode");
            columns.Add("UserCanPostpone", $"T({ASSIGNMENT_DISTRIBUTION_OPTIONS_CLASS}).UserCanPostpone AS UserCanPostpone");
            columns.Add("RevokeCount", $"T({ASSIGNMENT_DISTRIBUTION_OPTIONS_CLASS}).RevokeCount AS RevokeCount");
            columns.Add("RevokeDate", $"T({ASSIGNMENT_DISTRIBUTION_OPTIONS_CLASS}).RevokeDate AS RevokeDate");
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a '...' SQL literal; for example it's
        /// becomes it''s. A null input returns null.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Builds a domain object from one row of the joined query. The enum fields are cast
        /// straight from the stored integers.
        /// </summary>
        private UEMAssignmentGroupDomain MapRowToUEMAssignmentGroupDomain(DataRow row)
        {
            // The two modes are read first because they decide whether the stored rollout dates
            // are used at all.
            var rolloutStartMode = (UEMAssignmentGroupRolloutStartmodeDomain)ConvertHelper.ParseInt(row["RolloutStartmode"]);
            var rolloutEndMode = (UEMAssignmentGroupRolloutEndmodeDomain)ConvertHelper.ParseInt(row["RolloutEndmode"]);

            // A rollout date is kept only when the column is not DBNull and its mode is
            // SpecificDate; otherwise it is null even if a value is stored. SpecifyKind only
            // labels the parsed value as UTC and does not shift it.
            DateTime? rolloutStart = row["RolloutStart"] == DBNull.Value || rolloutStartMode != UEMAssignmentGroupRolloutStartmodeDomain.SpecificDate
                ? (DateTime?)null
                : DateTime.SpecifyKind(ConvertHelper.ParseDateTime(row["RolloutStart"]), DateTimeKind.Utc);
            DateTime? rolloutEnd = row["RolloutEnd"] == DBNull.Value || rolloutEndMode != UEMAssignmentGroupRolloutEndmodeDomain.SpecificDate
                ? (DateTime?)null
                : DateTime.SpecifyKind(ConvertHelper.ParseDateTime(row["RolloutEnd"]), DateTimeKind.Utc);

            // ApplyToChildElements is set to true whatever the row holds. RevokeDate, unlike the
            // rollout dates, keeps the DateTimeKind that ParseDateTime returns.
            var result = new UEMAssignmentGroupDomain()
            {
                ObjectID = ConvertHelper.ParseGuid(row["SysObjectId"]),
                ID = ConvertHelper.ParseGuid(row["ID"]),
                EmpirumId = row["EmpirumId"] == DBNull.Value ? (Guid?)null : ConvertHelper.ParseGuid(row["EmpirumId"]),
                Name = ConvertHelper.ParseString(row["Name"]),
                Description = ConvertHelper.ParseString(row["Description"]),
                Status = (UEMAssignmentGroupStatusDomain)ConvertHelper.ParseInt(row["Status"]),

                DistributionOptions = new DistributionOptionsDomain()
                {
                    ServiceStoreDistributionOptionsId = ConvertHelper.ParseGuid(row["DistributionOptionsId"]),
                    Scheduler = EmpirumSchedulerFactory.Create(rolloutStart, rolloutEnd),
                    Commands = (DistributionCommandDomain)ConvertHelper.ParseInt(row["Commands"]),
                    RevokeCount = row["RevokeCount"] == DBNull.Value ? (int?)null : ConvertHelper.ParseInt(row["RevokeCount"]),
                    RevokeDate = row["RevokeDate"] == DBNull.Value ? (DateTime?)null : ConvertHelper.ParseDateTime(row["RevokeDate"]),
                    UserCanPostpone = (UEMAssignmentGroupPostponeOptionDomain)ConvertHelper.ParseInt(row["UserCanPostpone"]),
                    ApplyToChildElements = true,
                },
                UEMAssignmentGroupOptions = new UEMAssignmentGroupActionOptionsDomain()
                {
                    ServiceStoreEmpirumOptionsId = ConvertHelper.ParseGuid(row["EmpirumOptionsId"]),
                    Software = ConvertHelper.ParseBool(row["Software"]),
                    OS = ConvertHelper.ParseBool(row["OS"]),
                    PXE = ConvertHelper.ParseBool(row["PXE"])
                }
            };

            return result;
        }

        /// <summary>
        /// Fills the base class row. Nullable values become DBNull so that the column is cleared
        /// rather than left unchanged.
        /// </summary>
        private void MapUEMAssignmentGroupDomainToDataRowForAssignmentClass(UEMAssignmentGroupDomain item, DataRow row)
        {
            row["EmpirumId"] = item.EmpirumId.HasValue ? item.EmpirumId : (object)DBNull.Value;
            row["Name"] = item.Name ?? (object)DBNull.Value;
            row["Description"] = item.Description ?? (object)DBNull.Value;
            row["Status"] = item.Status;
        }

        /// <summary>
        /// The options object must be set on the item, because its members are read without a null
        /// check.
        /// </summary>
        private void MapUEMAssignmentGroupDomainToDataRowForEmpirumActionOptions(UEMAssignmentGroupDomain item, DataRow row)
        {
            row["Software"] = item.UEMAssignmentGroupOptions.Software;
            row["OS"] = item.UEMAssignmentGroupOptions.OS;
            row["PXE"] = item.UEMAssignmentGroupOptions.PXE;
        }

        /// <summary>
        /// Commands is stored as an int. The rollout dates come from the scheduler's UTC values,
        /// which is why MapRowToUEMAssignmentGroupDomain marks them as UTC when reading them back.
        /// Missing dates and revoke values become DBNull.
        /// </summary>
        private void MapUEMAssignmentGroupDomainToDataRowForDistributionOptions(UEMAssignmentGroupDomain item, DataRow row)
        {
            row["Commands"] = (int)item.DistributionOptions.Commands;
            row["RolloutStart"] = item.DistributionOptions.Scheduler.RolloutStartValueUTC ?? (object)DBNull.Value;
            row["RolloutStartmode"] = item.DistributionOptions.Scheduler.RolloutStartMode;
            row["RolloutEnd"] = item.DistributionOptions.Scheduler.RolloutEndValueUTC ?? (object)DBNull.Value;
            row["RolloutEndmode"] = item.DistributionOptions.Scheduler.RolloutEndMode;
            row["RevokeDate"] = item.DistributionOptions.RevokeDate ?? (object)DBNull.Value;
            row["RevokeCount"] = item.DistributionOptions.RevokeCount ?? (object)DBNull.Value;
            row["UserCanPostpone"] = item.DistributionOptions.UserCanPostpone;
        }

        #endregion inner stuff.


        /// <summary>
        /// The device service is built here from the same resolver instead of being resolved, so it
        /// shares the resolver's providers.
        /// </summary>
        public ServiceStoreAssignmentGroupService(IDependencyResolver resolver)
        {
            _dbProvider = resolver.Get<IDbProvider>();
            _genericRecordRepositoryProvider = resolver.Get<IGenericRecordRepositoryProvider>();
            _serviceStoreDeviceService = new ServiceStoreDeviceService(resolver);
        }

        /// <inheritdoc />
        public void Delete(IEnumerable<string> ids)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public void Delete(string id)
        {
            // The whole script runs in one scope. If Execute throws, Complete is skipped and the
            // scope is disposed without completing.
            using (var transaction = CreateNewTransaction())
            {
                // The escaped id is interpolated into every statement that filters by object ID.
                var safeId = EscapeSqlLiteral(id);
                // The base row's [ID] is captured into @baseClassId before any delete, because the
                // relation and info tables are keyed by that ID. The type row is then removed by
                // [ID] equal to the object ID itself.
                var sqlScript =
                $@"
                    declare @baseClassId uniqueidentifier;

                    SELECT @baseClassId = [ID] FROM {ASSIGNMENTS_CLASS_BASE} WHERE [Expression-ObjectID] = '{safeId}';

                    DELETE FROM {ASSIGNMENTS_CLASS_BASE_RELATION_SPS_COMPUTER_CLASS_BASE} WHERE [Computers] = @baseClassId;
                    DELETE FROM {ASSIGNMENTS_CLASS_BASE_RELATION_SPS_ARTICLE_CLASS_BASE} WHERE [Services] = @baseClassId;
                    DELETE FROM {ServiceStoreDataDefinitions.UEMDeviceInfoInAssignmentGroupClass.ToDescriptionString()} WHERE [UEMAssignmentGroup] = @baseClassId;
                    DELETE FROM {ServiceStoreDataDefinitions.UEMObjectInfoInAssignmentGroupClass.ToDescriptionString()} WHERE [UEMAssignmentGroup] = @baseClassId;

                    DELETE FROM {ASSIGNMENTS_CLASS_BASE} WHERE [Expression-ObjectID] = '{safeId}';
                    DELETE FROM {ASSIGNMENT_EMPIRUM_OPTIONS} WHERE [Expression-ObjectID] = '{safeId}';
                    DELETE FROM {ASSIGNMENT_DISTRIBUTION_OPTIONS_CLASS} WHERE [Expression-ObjectID] = '{safeId}';  
                    DELETE FROM {ServiceStoreDataDefinitions.UEMGroupContains__ObjectAssignment_File.ToDescriptionString()} WHERE [Expression-ObjectID] = '{safeId}';      

                    DELETE FROM {ASSIGNMENTS_TYPE} WHERE [ID] = '{safeId}';
                   ";

                DirectDbCommand dbCommand = new DirectDbCommand(sqlScript);
                dbCommand.Execute();

                transaction.Complete();
            }
        }

        /// <inheritdoc />
        public Task DeleteAsync(IEnumerable<string> id)
        {
            return Task.Factory.StartNew(() => { Delete(id); });
        }

        /// <inheritdoc />
        public Task DeleteAsync(string id)
        {
            return Task.Factory.StartNew(() => { Delete(id); });
        }

        /// <inheritdoc />
        public UEMAssignmentGroupDomain GetByName(string name)
        {
            // Names are not checked for uniqueness here, so when several groups share a name, the
            // first row returned wins.
            return GetByWhereExpression($"[Name] = '{EscapeSqlLiteral(name)}'").FirstOrDefault();
        }

        /// <inheritdoc />
        public UEMAssignmentGroupDomain Get(string id)
        {
            // SingleOrDefault throws if more than one row has this object ID, and returns null if
            // none does.
            return GetByWhereExpression($"[Expression-ObjectID] = '{EscapeSqlLiteral(id)}'").SingleOrDefault();
        }

        /// <inheritdoc />
        public IEnumerable<UEMAssignmentGroupDomain> Get(ODataQueryOptions<UEMAssignmentGroupDomain> oDataQueryOptions)
        {
            // Every group is loaded and the OData filter runs in memory over the mapped objects,
            // so the query is not pushed down to the database.
            IEnumerable<UEMAssignmentGroupDomain> entities = GetAll();

            return ODataService.Filter(entities.AsQueryable(), oDataQueryOptions);
        }

        /// <inheritdoc />
        public IEnumerable<UEMAssignmentGroupDomain> GetByWhereExpression(string whereExpression = "")
        {
            // From SPS 
            return _dbProvider.GetData(ASSIGNMENTS_CLASS_BASE, Columns, whereExpression, (row => MapRowToUEMAssignmentGroupDomain(row)));
        }

        /// <inheritdoc />
        public IEnumerable<UEMAssignmentGroupDomain> GetAll()
        {
            // Same query and mapping as GetByWhereExpression, with String.Empty as the where
            // expression.
            return _dbProvider.GetData(ASSIGNMENTS_CLASS_BASE, Columns, String.Empty, (row => MapRowToUEMAssignmentGroupDomain(row)));
        }

        /// <inheritdoc />
        public Task<IEnumerable<UEMAssignmentGroupDomain>> GetAllAsync()
        {
            return Task.Factory.StartNew(() => GetAll());
        }

        /// <inheritdoc />
        public Task<UEMAssignmentGroupDomain> GetAsync(string id)
        {
            return Task.Factory.StartNew(() => Get(id));
        }

        /// <inheritdoc />
        public void Insert(IEnumerable<UEMAssignmentGroupDomain> items)
        {
            // Each item is inserted through Insert(item) in turn, and an exception stops the loop
            // at that item.
            foreach (var item in items)
            {
                Insert(item);
            }
        }

        /// <inheritdoc />
        public void Insert(UEMAssignmentGroupDomain item)
        {
            using (var transaction = CreateNewTransaction())
            {
                var id = item.ObjectID;
                // Creates a new object of the group type under the item's ObjectID, so the caller
                // must supply that ID before calling. IsSecured is set to False on it.
                var context = ObjectBroker.CreateObject(SPSDataEngineSchemaReader.TypeGetIDFromName(ASSIGNMENTS_TYPE), id);
                context.IsSecured = IsSecured.False;
                // The three class rows are taken from the object context by class name and then
                // filled by the three mappers.
                var assignment = context[ASSIGNMENTS_CLASS_BASE];
                var empirumOptions = context[ASSIGNMENT_EMPIRUM_OPTIONS];
                var distributionOptions = context[ASSIGNMENT_DISTRIBUTION_OPTIONS_CLASS];

                MapUEMAssignmentGroupDomainToDataRowForAssignmentClass(item, assignment);
                MapUEMAssignmentGroupDomainToDataRowForEmpirumActionOptions(item, empirumOptions);
                MapUEMAssignmentGroupDomainToDataRowForDistributionOptions(item, distributionOptions);

                // Nothing is saved until this call, and the scope completes only after it returns.
                context.Update();

                transaction.Complete();
            }
        }

        /// <summary>
        /// Every write in this class opens its scope here, with Required and ReadCommitted unless a
        /// caller passes another isolation level.
        /// </summary>
        private SPSTransactionScope CreateNewTransaction(IsolationLevel isolationLevel = IsolationLevel.ReadCommitted)
        {
            var transactionOptions = new SPSTransactionOptions(isolationLevel);
            return new SPSTransactionScope(SPSTransactionScopeOption.Required, transactionOptions);
        }

        /// <inheritdoc />
        public Task InsertAsync(IEnumerable<UEMAssignmentGroupDomain> items)
        {
            return Task.Factory.StartNew(() => Insert(items));
        }

        /// <inheritdoc />
        public Task InsertAsync(UEMAssignmentGroupDomain item)
        {
            return Task.Factory.StartNew(() => Insert(item));
        }

        /// <inheritdoc />
        public void Update(IEnumerable<UEMAssignmentGroupDomain> items)
        {
            foreach (var item in items)
            {
                Update(item);
            }
        }

        /// <inheritdoc />
        public void Update(UEMAssignmentGroupDomain item)
        {
            // LockForUpdate is set before loading, and Load runs inside the scope, so the lock is
            // taken under the same transaction that writes the rows.
            var request = new ObjectRequest(SPSDataEngineSchemaReader.TypeGetIDFromName(ASSIGNMENTS_TYPE), item.ObjectID)
            {
                IsSecured = IsSecured.False,
                LockForUpdate = true
            };
            using (SPSTransactionScope transaction = CreateNewTransaction())
            {
                request.Load();

                var context = request.SpsObject;
                // When no object exists for the ObjectID, the method returns without writing and
                // without completing the scope, and the caller gets no error.
                if (context == null || context.IsEmpty) return;

                var assignment = context[ASSIGNMENTS_CLASS_BASE];
                var empirumOptions = context[ASSIGNMENT_EMPIRUM_OPTIONS];
                var distributionOptions = context[ASSIGNMENT_DISTRIBUTION_OPTIONS_CLASS];

                MapUEMAssignmentGroupDomainToDataRowForAssignmentClass(item, assignment);
                MapUEMAssignmentGroupDomainToDataRowForEmpirumActionOptions(item, empirumOptions);
                MapUEMAssignmentGroupDomainToDataRowForDistributionOptions(item, distributionOptions);

                context.Update();

                transaction.Complete();
            }
        }

        /// <inheritdoc />
        public Task UpdateAsync(IEnumerable<UEMAssignmentGroupDomain> items)
        {
            return Task.Factory.StartNew(() => Update(items));
        }

        /// <inheritdoc />
        public Task UpdateAsync(UEMAssignmentGroupDomain item)
        {
            return Task.Factory.StartNew(() => Update(item));
        }

        /// <inheritdoc />
        public void AssignDevices(UEMAssignmentGroupDomain @group, IEnumerable<UEMDeviceDomain> devices)
        {
            var repository = _genericRecordRepositoryProvider.GetRepository(ASSIGNMENTS_TYPE);
            var dbRecord = repository.Get(group.ObjectID);
            // The UEMGroupAssignmentClass fragment holds the relation lists that are changed
            // below.
            var assignment = dbRecord.Adapter.GetFragment<UEMGroupAssignmentClass>();

            // OldValue is given a copy of the adapter taken before any relation is added, so
            // Modify receives the record's prior state next to the changed one.
            var behavior = new BehaviorActionContext()
            {
                OldValue = repository.GetNewRecord()
            };
            behavior.OldValue.Adapter = dbRecord.Adapter.Copy();

            var deviceIds = devices.Select(x => x.ID);

            foreach (var deviceId in deviceIds)
            {
                // Adds one Computers relation for each device ID, and the Modify call after the
                // loop saves all of them together.
                assignment.AddRelation("Computers", deviceId);
            }
            repository.Modify(ref dbRecord, behavior);
        }

        /// <inheritdoc />
        public void AssignSoftwares(UEMAssignmentGroupDomain group, IEnumerable<UEMSoftwareDomain> packages)
        {
            var repository = _genericRecordRepositoryProvider.GetRepository(ASSIGNMENTS_TYPE);
            var dbRecord = repository.Get(group.ObjectID);
            var assignment = dbRecord.Adapter.GetFragment<UEMGroupAssignmentClass>();

            var behavior = new BehaviorActionContext()
            {
                OldValue = repository.GetNewRecord()
            };
            // As in AssignDevices, the before-copy must be taken ahead of the changes to the
            // relations.
            behavior.OldValue.Adapter = dbRecord.Adapter.Copy();

            var packagesIds = packages.Select(x => x.ID);

            foreach (var packageId in packagesIds)
            {
                // Each package ID becomes a Services relation, the same relation that Delete
                // clears by the base row ID.
                assignment.AddRelation("Services", packageId);
            }
            repository.Modify(ref dbRecord, behavior);
        }

        /// <inheritdoc />
        public void UnassignDevices(UEMAssignmentGroupDomain group, IEnumerable<UEMDeviceDomain> devices)
        {
            var repository = _genericRecordRepositoryProvider.GetRepository(ASSIGNMENTS_TYPE);
            var dbRecord = repository.Get(group.ObjectID);
            var assignment = dbRecord.Adapter.GetFragment<UEMGroupAssignmentClass>();

            var behavior = new BehaviorActionContext()
            {
                OldValue = repository.GetNewRecord()
            };
            // The copy is taken before any removal so that Modify can compare the prior state with
            // the new one.
            behavior.OldValue.Adapter = dbRecord.Adapter.Copy();

            // Each device ID has its Computers relation removed from the fragment, and Modify then
            // saves the result.
            foreach (var deviceId in devices.Select(x => x.ID))
            {
                assignment.RemoveRelation("Computers", deviceId);
            }
            repository.Modify(ref dbRecord, behavior);
        }

        /// <inheritdoc />
        public void UnassignSoftwares(UEMAssignmentGroupDomain group, IEnumerable<UEMSoftwareDomain> devices)
        {
            var repository = _genericRecordRepositoryProvider.GetRepository(ASSIGNMENTS_TYPE);
            var dbRecord = repository.Get(group.ObjectID);
            var assignment = dbRecord.Adapter.GetFragment<UEMGroupAssignmentClass>();

            var behavior = new BehaviorActionContext()
            {
                OldValue = repository.GetNewRecord()
            };
            behavior.OldValue.Adapter = dbRecord.Adapter.Copy();

            // The parameter is named devices, but it carries software items, and their IDs are
            // removed from the Services relation.
            foreach (var packageId in devices.Select(x => x.ID))
            {
                assignment.RemoveRelation("Services", packageId);
            }
            repository.Modify(ref dbRecord, behavior);
        }

        /// <inheritdoc />
        public void LoadDevices(UEMAssignmentGroupDomain group)
        {
            // Filters devices by the group's ObjectID through the GroupAssignments path of the
            // device query. The list returned replaces whatever group.Devices held before.
            string whereExpression = $"GroupAssignments.[Expression-ObjectID] = '{group.ObjectID}'";
            group.Devices = _serviceStoreDeviceService.GetByWhereExpression(whereExpression);
        }

        /// <inheritdoc />
        public void CleanRelations(UEMAssignmentGroupDomain group)
        {
            // Only the device-info and object-info rows are removed, and they are keyed by
            // group.ID, the base row ID, not by ObjectID. The group's Computers and Services
            // relations stay in place.
            using (var transaction = CreateNewTransaction())
            {
                var sqlScript =
                $@"
                    DELETE FROM {ServiceStoreDataDefinitions.UEMDeviceInfoInAssignmentGroupClass.ToDescriptionString()} WHERE UEMAssignmentGroup = '{group.ID}';
                    DELETE FROM {ServiceStoreDataDefinitions.UEMObjectInfoInAssignmentGroupClass.ToDescriptionString()} WHERE UEMAssignmentGroup = '{group.ID}';";

                DirectDbCommand dbCommand = new DirectDbCommand(sqlScript);
                dbCommand.Execute();

                transaction.Complete();
            }
        }

        /// <inheritdoc />
        public Task<IEnumerable<UEMAssignmentGroupDomain>> GetAsync(IEnumerable<string> ids)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public IEnumerable<UEMAssignmentGroupDomain> Get(IEnumerable<string> ids)
        {
            // Builds an IN list of escaped, quoted IDs; for example, the IDs a and b'c give
            // [Expression-ObjectID] in ('a','b''c').
            string whereExpression = $"[Expression-ObjectID] in ({string.Join(",", ids.Select(id => "\'" + EscapeSqlLiteral(id) + "\'"))})";
            return GetByWhereExpression(whereExpression);
        }

        
    }
}
