/*
 * Reads device records through a query container that lists the columns to fetch, and turns each
 * row into a UEMDeviceDomain with MapRowToUEMDeviceDomain. Lookups by id, by id list and the full
 * read each build a where string and pass it to GetByWhereExpression. That method stores the
 * string on the one shared container and then runs it, so the container's WhereClause is state
 * carried from call to call. GetMerged reads everything and, when the settings flag is on, folds
 * Windows and Android records that share a serial number into one device before applying the OData
 * options in memory. The QueryOptions overload does not use the container's executor: it asks the
 * db provider for a page of rows and, separately, for a count.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valnonex.Hosting.Contracts;
using Valnonex.Persistence.Contracts;
using Valnonex.Common;
using Valnonex.UEMConsole.Contracts.Services.Base;
using Valnonex.UEMConsole.Contracts.Services.ServiceStore;
using Valnonex.UEMConsole.Common.Services;
using Microsoft.AspNet.OData.Query;
using Valnonex.UEMConsole.Domain.Models;
using Valnonex.UEMConsole.Domain.Models.Enums;
using DefinitionsName = Valnonex.UEMConsole.Common.Const.ColumnDefinitionsName.cs;
using Valnonex.UEMConsole.Common.Services.ServiceStore;
using Valnonex.UEMConsole.Common.Models.Enums.ServiceStore;
using Valnonex.UEMConsole.Common.Add;

namespace Valnonex.UEMConsole.BizLogic.Services.ServiceStore
{
    /// <summary>
    /// Device reads for the service store. The container and provider are per instance, so every
    /// method here shares the same container.
    /// </summary>
    public class ServiceStoreDeviceService : IServiceStoreDeviceService
    {
        /// <summary>
        /// Used only by the QueryOptions overload of Get; the other reads go through
        /// ServiceStoreASQLQueryExecutor.
        /// </summary>
        private IDbProvider _dbProvider;
        /// <summary>
        /// Holds the base class, the column list, the row mapper and a WhereClause that
        /// GetByWhereExpression changes on every call.
        /// </summary>
        private ServiceStoreASQLQueryContainer<UEMDeviceDomain> _spsComputerClassBaseContainer;

        /// <summary>
        /// MapRowToUEMDeviceDomain reads every column named in this list from each row, so keep the
        /// two in step when a field is added or removed.
        /// </summary>
        private void InitSPSComputerClassBaseContainer()
        {
            _spsComputerClassBaseContainer = new ServiceStoreASQLQueryContainer<UEMDeviceDomain>(
                 ServiceStoreDataDefinitions.ComputerClassBase,
                 new List<string>()
                 {
                        DefinitionsName.SPSComputerClassBaseColumnDefinitions.ObjectID,
                        DefinitionsName.SPSComputerClassBaseColumnDefinitions.ID,
                        DefinitionsName.SPSComputerClassBaseColumnDefinitions.TypeName,
                        DefinitionsName.SPSComputerClassBaseColumnDefinitions.Name,
                        DefinitionsName.SPSComputerClassBaseColumnDefinitions.Domain,
                        DefinitionsName.SPSComputerClassBaseColumnDefinitions.SerialNumber,
                        DefinitionsName.SPSComputerClassBaseColumnDefinitions.InventoryNumber,
                        DefinitionsName.SPSComputerClassBaseColumnDefinitions.LastSeen,
                        DefinitionsName.SPSComputerClassBaseColumnDefinitions.Location,
                        DefinitionsName.SPSComputerClassBaseColumnDefinitions.Model,
                        DefinitionsName.SPSComputerClassBaseColumnDefinitions.OrganizationalUnitRef,
                        DefinitionsName.SPSComputerClassBaseColumnDefinitions.OrganizationalUnitName,
                        DefinitionsName.SPSComputerClassBaseColumnDefinitions.PrincipalUserRef,
                        DefinitionsName.SPSComputerClassBaseColumnDefinitions.PrincipalUserFirstName,
                        DefinitionsName.SPSComputerClassBaseColumnDefinitions.PrincipalUserLastName,
                        DefinitionsName.SPSComputerClassBaseColumnDefinitions.EmpirumClientId,
                        DefinitionsName.SPSComputerClassBaseColumnDefinitions.OSPlatform,
                        DefinitionsName.SPSComputerClassBaseColumnDefinitions.OSVersion,
                        DefinitionsName.SPSComputerClassBaseColumnDefinitions.UEMDevicesInstalledCountInActiveGroups,
                        DefinitionsName.SPSComputerClassBaseColumnDefinitions.UEMDevicesTotalCountInActiveGroups,
                        DefinitionsName.SPSComputerClassBaseColumnDefinitions.UEMDevicesProgressInActiveGroups,
                        DefinitionsName.SPSComputerClassBaseColumnDefinitions.OwnershipPickup,
                        DefinitionsName.SPSComputerClassBaseColumnDefinitions.ManagementTypePickup,
                        DefinitionsName.SPSComputerClassBaseColumnDefinitions.ManagementTypeStr,
                        DefinitionsName.SPSComputerClassBaseColumnDefinitions.StatusPickup,
                        DefinitionsName.SPSComputerClassBaseColumnDefinitions.TypePickup
                 },
                 MapRowToUEMDeviceDomain
            );
        }

        /// <summary>
        /// The container is built first and the provider resolved second; neither step uses the
        /// other.
        /// </summary>
        public ServiceStoreDeviceService(IDependencyResolver resolver)
        {
            InitSPSComputerClassBaseContainer();
            _dbProvider = resolver.Get<IDbProvider>();
        }

        /// <summary>
        /// Quotes in the id are doubled before it is placed in the literal, so an id of ab'c gives
        /// [Expression-ObjectID] = 'ab''c'. A null id becomes an empty string in string.Format,
        /// giving = ''. SingleOrDefault returns null when no row matches and throws when more than
        /// one does.
        /// </summary>
        public UEMDeviceDomain Get(string id)
        {
            var whereExpression = string.Format("[Expression-ObjectID] = '{0}'", EscapeValue(id));
            return GetByWhereExpression(whereExpression).SingleOrDefault();
        }

        /// <summary>
        /// Passes an empty where string. GetMerged builds on this read.
        /// </summary>
        public IEnumerable<UEMDeviceDomain> GetAll()
        {
            return GetByWhereExpression(string.Empty);
        }


        public IEnumerable<UEMDeviceDomain> GetByWhereExpression(string whereExpression)
        {
            // The clause stays on the shared container after the call. Each caller therefore has
            // to set its own clause right before Execute, as every reader in this class does.
            _spsComputerClassBaseContainer.WhereClause = whereExpression;
            return ServiceStoreASQLQueryExecutor.Execute(_spsComputerClassBaseContainer);
        }

        private UEMDeviceDomain MapRowToUEMDeviceDomain(DataRow row)
        {
            var principalUserFirstName = ConvertHelper.ParseString(row[DefinitionsName.SPSComputerClassBaseColumnDefinitions.PrincipalUserFirstName]);
            var principalUserLastName = ConvertHelper.ParseString(row[DefinitionsName.SPSComputerClassBaseColumnDefinitions.PrincipalUserLastName]);
            // The last name comes first, and the first name is added after a comma only when it is
            // present. Last "L" with first "F" gives "L, F"; last "L" with an empty first name
            // gives "L".
            var principalUserName = principalUserLastName + (string.IsNullOrEmpty(principalUserFirstName) ? "" : ", " + principalUserFirstName);

            // A DBNull count becomes null rather than 0, so "no data" stays distinct from "zero
            // installed". The same check guards each nullable field below.
            var installedCount = (row[DefinitionsName.SPSComputerClassBaseColumnDefinitions.UEMDevicesInstalledCountInActiveGroups] == DBNull.Value) ? (int?)null : ConvertHelper.ParseInt(row[DefinitionsName.SPSComputerClassBaseColumnDefinitions.UEMDevicesInstalledCountInActiveGroups]);
            var totalCount = (row[DefinitionsName.SPSComputerClassBaseColumnDefinitions.UEMDevicesTotalCountInActiveGroups] == DBNull.Value) ? (int?)null : ConvertHelper.ParseInt(row[DefinitionsName.SPSComputerClassBaseColumnDefinitions.UEMDevicesTotalCountInActiveGroups]);
            // Progress is read as a decimal, so the stored percentage keeps its fraction.
            decimal? progress = (row[DefinitionsName.SPSComputerClassBaseColumnDefinitions.UEMDevicesProgressInActiveGroups] == DBNull.Value) ? (decimal?)null : ConvertHelper.ParseDecimal(row[DefinitionsName.SPSComputerClassBaseColumnDefinitions.UEMDevicesProgressInActiveGroups]);

            // The three rollout values travel together on the device, and MergeDevices copies them
            // as one object from the newest record.
            var rolloutProgressCount = new Domain.Models.RolloutProgress.UEMBaseRolloutProgressValuesDomain
            {
                Installed = installedCount,
                Total = totalCount,
                Progress = progress,
            };

            // The pickup columns are cast from int straight to their enums. C# does not check such
            // a cast, so a number with no matching member still becomes that enum value.
            return new UEMDeviceDomain
            {
                ObjectID = ConvertHelper.ParseGuid(row[DefinitionsName.SPSComputerClassBaseColumnDefinitions.ObjectID]),
                ID = ConvertHelper.ParseGuid(row[DefinitionsName.SPSComputerClassBaseColumnDefinitions.ID]),
                Name = ConvertHelper.ParseString(row[DefinitionsName.SPSComputerClassBaseColumnDefinitions.Name]),
                SerialNumber = ConvertHelper.ParseString(row[DefinitionsName.SPSComputerClassBaseColumnDefinitions.SerialNumber]),
                InventoryNumber = ConvertHelper.ParseString(row[DefinitionsName.SPSComputerClassBaseColumnDefinitions.InventoryNumber]),
                LastSeen = ConvertHelper.ParseDateTime(row[DefinitionsName.SPSComputerClassBaseColumnDefinitions.LastSeen]),
                Model = ConvertHelper.ParseString(row[DefinitionsName.SPSComputerClassBaseColumnDefinitions.Model]),
                OSPlatform = ConvertHelper.ParseString(row[DefinitionsName.SPSComputerClassBaseColumnDefinitions.OSPlatform]),
                OSVersion = ConvertHelper.ParseString(row[DefinitionsName.SPSComputerClassBaseColumnDefinitions.OSVersion]),
                Location = ConvertHelper.ParseString(row[DefinitionsName.SPSComputerClassBaseColumnDefinitions.Location]),
                Domain = ConvertHelper.ParseString(row[DefinitionsName.SPSComputerClassBaseColumnDefinitions.Domain]),
                EmpirumClientId = (row[DefinitionsName.SPSComputerClassBaseColumnDefinitions.EmpirumClientId] == DBNull.Value) ? (int?)null : ConvertHelper.ParseInt(row[DefinitionsName.SPSComputerClassBaseColumnDefinitions.EmpirumClientId]),
                OrganizationalUnit = (row[DefinitionsName.SPSComputerClassBaseColumnDefinitions.OrganizationalUnitRef] == DBNull.Value) ? (Guid?)null : ConvertHelper.ParseGuid(row[DefinitionsName.SPSComputerClassBaseColumnDefinitions.OrganizationalUnitRef]),
                OrganizationalUnitName = ConvertHelper.ParseString(row[DefinitionsName.SPSComputerClassBaseColumnDefinitions.OrganizationalUnitName]),
                PrincipalUser = (row[DefinitionsName.SPSComputerClassBaseColumnDefinitions.PrincipalUserRef] == DBNull.Value) ? (Guid?)null : ConvertHelper.ParseGuid(row[DefinitionsName.SPSComputerClassBaseColumnDefinitions.PrincipalUserRef]),
                PrincipalUserName = principalUserName,
                TypeValue = (row[DefinitionsName.SPSComputerClassBaseColumnDefinitions.TypePickup] == DBNull.Value) ? (UEMDeviceTypeDomain?)null : (UEMDeviceTypeDomain)ConvertHelper.ParseInt(row[DefinitionsName.SPSComputerClassBaseColumnDefinitions.TypePickup]),
                OwnershipValue = (row[DefinitionsName.SPSComputerClassBaseColumnDefinitions.OwnershipPickup] == DBNull.Value) ? (UEMDeviceOwnershipDomain?)null : (UEMDeviceOwnershipDomain)ConvertHelper.ParseInt(row[DefinitionsName.SPSComputerClassBaseColumnDefinitions.OwnershipPickup]),
                StatusValue = (row[DefinitionsName.SPSComputerClassBaseColumnDefinitions.StatusPickup] == DBNull.Value) ? (UEMDeviceStatusDomain?)null : (UEMDeviceStatusDomain)ConvertHelper.ParseInt(row[DefinitionsName.SPSComputerClassBaseColumnDefinitions.StatusPickup]),
                ManagementTypeValue = (row[DefinitionsName.SPSComputerClassBaseColumnDefinitions.ManagementTypePickup] == DBNull.Value) ? (UEMManagementSystemTypeDomain?)null : (UEMManagementSystemTypeDomain)ConvertHelper.ParseInt(row[DefinitionsName.SPSComputerClassBaseColumnDefinitions.ManagementTypePickup]),
                ManagementTypeString = (row[DefinitionsName.SPSComputerClassBaseColumnDefinitions.ManagementTypeStr] != DBNull.Value) ? ConvertHelper.ParseString(row[DefinitionsName.SPSComputerClassBaseColumnDefinitions.ManagementTypeStr]) :  null,
                RolloutProgressValues = rolloutProgressCount,
                SPSTypeName = ConvertHelper.ParseString(row[DefinitionsName.SPSComputerClassBaseColumnDefinitions.TypeName])
            };
        }

        /// <summary>
        /// The order of the result is merged Windows devices, then merged Android devices, then
        /// every other platform. The query options are applied to that in-memory list, so filtering
        /// happens after merging.
        /// </summary>
        public IEnumerable<UEMDeviceDomain> GetMerged(ODataQueryOptions queryOptions)
        {
            var devices = GetAll();
            var list = new List<UEMDeviceDomain>();

            // When the flag is off, the rows pass through unchanged and no serial-number grouping
            // takes place.
            if (ServiceStoreUEMSettingsProvider.UEMSettings.IsMerged)
            {
                // Each device ends up in exactly one of the three lists. The two merge calls take
                // the devices whose OSPlatform equals the platform's description string, and
                // GetNotMergedDevices takes all the rest.
                list.AddRange(GetMergedDevices(devices, UEMDeviceOSPlatformDomain.Windows));
                list.AddRange(GetMergedDevices(devices, UEMDeviceOSPlatformDomain.Android));
                list.AddRange(GetNotMergedDevices(devices));
            }
            else
            {
                list.AddRange(devices);
            }

            return list.AsQueryable().Filter(queryOptions);
        }

        /// <summary>
        /// Both supported platforms group by SerialNumber. Any other platform returns null, and
        /// GetMerged only passes Windows and Android.
        /// </summary>
        private IEnumerable<UEMDeviceDomain> GetMergedDevices(IEnumerable<UEMDeviceDomain> devices, UEMDeviceOSPlatformDomain osPlatform)
        {
            var result = new List<UEMDeviceDomain>();
            Func<UEMDeviceDomain, string> selectKeyValueExpression;

            switch(osPlatform)
            {
                case UEMDeviceOSPlatformDomain.Windows:
                    selectKeyValueExpression = (device) => device.SerialNumber;
                    break;
                case UEMDeviceOSPlatformDomain.Android:
                    selectKeyValueExpression = (device) => device.SerialNumber;
                    break;
                default:
                    return null;
            }

            // Devices are matched by comparing OSPlatform with the enum's description string, then
            // grouped by the key. For example, three Windows records with serial S1 form one group
            // of three.
            var groupedDevices = devices.Where(device =>
                device.OSPlatform == ExtentedMethods.ToDescriptionString(osPlatform)).GroupBy(selectKeyValueExpression);

            foreach (var deviceGroup in groupedDevices)
            {
                var sameDevices = deviceGroup.ToList();

                // Only a real serial number triggers a merge. Records with a null or empty serial
                // fall into their own groups and are added one by one, because an empty serial
                // says nothing about whether they are the same machine.
                if (!String.IsNullOrEmpty(deviceGroup.Key))
                {
                    result.Add(MergeDevices(sameDevices));
                }
                else
                {
                    result.AddRange(deviceGroup.ToList());
                }
            }

            return result;
        }

        /// <summary>
        /// A device with a null OSPlatform passes both inequality checks and lands here, so it is
        /// kept as it is.
        /// </summary>
        private IEnumerable<UEMDeviceDomain> GetNotMergedDevices(IEnumerable<UEMDeviceDomain> devices)
        {
            return devices.Where(x => x.OSPlatform != UEMDeviceOSPlatformDomain.Windows.ToDescriptionString() &&
            x.OSPlatform != UEMDeviceOSPlatformDomain.Android.ToDescriptionString());
        }

        /// <summary>
        /// Builds one device from several records with the same serial number. The records are
        /// sorted newest LastSeen first, and each field takes the first non-empty value in that
        /// order. So the most recent record wins, and older records only fill gaps. For example,
        /// take three records seen on 10, 8 and 5 March, where only the 8 March record has a Model.
        /// The merged device gets the 10 March Name and the 8 March Model. ObjectID, ID and
        /// RolloutProgressValues come from the newest record. ManagementTypeString and SPSTypeName
        /// are not copied, so they keep their defaults on the merged object.
        /// </summary>
        private UEMDeviceDomain MergeDevices(IEnumerable<UEMDeviceDomain> devices)
        {
            var merged = new UEMDeviceDomain();

            // OrderByDescending is stable, so records with equal LastSeen keep their input order
            // and the earlier one wins ties. The ordered query is evaluated again by each Select
            // below.
            var orderedDevices = devices.OrderByDescending(x => x.LastSeen);

            // First cannot fail here, because GroupBy never yields an empty group.
            var newest = orderedDevices.First();
            merged.ObjectID = newest.ObjectID;
            merged.ID = newest.ID;
            merged.RolloutProgressValues = newest.RolloutProgressValues;

            merged.InventoryNumber = orderedDevices.Select(x => x.InventoryNumber).FirstOrDefault(x => !String.IsNullOrEmpty(x));
            // The first record is already the newest. This differs from newest.LastSeen only when
            // that value is DateTime.MinValue, and then the next real date is taken.
            merged.LastSeen = orderedDevices.Select(x => x.LastSeen).FirstOrDefault(x => x != DateTime.MinValue);
            merged.Location = orderedDevices.Select(x => x.Location).FirstOrDefault(x => !String.IsNullOrEmpty(x));
            merged.Model = orderedDevices.Select(x => x.Model).FirstOrDefault(x => !String.IsNullOrEmpty(x));
            merged.Name = orderedDevices.Select(x => x.Name).FirstOrDefault(x => !String.IsNullOrEmpty(x));
            merged.OSPlatform = orderedDevices.Select(x => x.OSPlatform).FirstOrDefault(x => !String.IsNullOrEmpty(x));
            merged.OSVersion = orderedDevices.Select(x => x.OSVersion).FirstOrDefault(x => !String.IsNullOrEmpty(x));
            merged.SerialNumber = orderedDevices.Select(x => x.SerialNumber).FirstOrDefault(x => !String.IsNullOrEmpty(x));

            // A group of one keeps its own management type. Two or more records, for example one
            // machine reported by two management systems, become Composite.
            merged.ManagementTypeValue = (orderedDevices.Count() == 1) ? orderedDevices.Single().ManagementTypeValue : UEMManagementSystemTypeDomain.Composite;
            // For nullable fields, HasValue takes the newest record that has a value. Null comes
            // out only when no record in the group has one.
            merged.StatusValue = orderedDevices.Select(x => x.StatusValue).FirstOrDefault(x => x.HasValue);
            merged.OwnershipValue = orderedDevices.Select(x => x.OwnershipValue).FirstOrDefault(x => x.HasValue);
            merged.TypeValue = orderedDevices.Select(x => x.TypeValue).FirstOrDefault(x => x.HasValue);
            merged.PrincipalUser = orderedDevices.Select(x => x.PrincipalUser).FirstOrDefault(x => x.HasValue);
            merged.PrincipalUserName = orderedDevices.Select(x => x.PrincipalUserName).FirstOrDefault(x => !String.IsNullOrEmpty(x));
            merged.OrganizationalUnit = orderedDevices.Select(x => x.OrganizationalUnit).FirstOrDefault(x => x.HasValue);
            merged.OrganizationalUnitName = orderedDevices.Select(x => x.OrganizationalUnitName).FirstOrDefault(x => !String.IsNullOrEmpty(x));
            merged.EmpirumClientId = orderedDevices.Select(x => x.EmpirumClientId).FirstOrDefault(x => x.HasValue);

            return merged;
        }

        #region QueryOptionsContract implementation

        /// <summary>
        /// This read uses the container's base class and column list but not its WhereClause, so it
        /// does not depend on the shared state. Rows are mapped with the same
        /// MapRowToUEMDeviceDomain.
        /// </summary>
        public QueryOptionsResponse<UEMDeviceDomain> Get(QueryOptions queryOptions)
        {
            string columnClause = _spsComputerClassBaseContainer.ColumnClause;

            // ToArray reads the page completely before the separate count query runs.
            UEMDeviceDomain[] data = _dbProvider.GetData(
                _spsComputerClassBaseContainer.BaseClass,
                columnClause,
                queryOptions,
                row => MapRowToUEMDeviceDomain(row)).ToArray();
            // The count uses only the where expression, so Total is the number of all matching
            // records, not the size of the returned page.
            int totalCount = _dbProvider.GetRecordCount(
                _spsComputerClassBaseContainer.BaseClass,
                queryOptions.WhereExpression,
                null,
                true);
            return new QueryOptionsResponse<UEMDeviceDomain>
            {
                Items = data,
                Total = totalCount
            };
        }

        #endregion



        /// <summary>
        /// Each id is escaped and quoted, so the ids a and b'c give [Expression-ObjectID] in
        /// ('a','b''c'). An empty list gives in (), and a null id in the list gives ''. The devices
        /// come back unmerged.
        /// </summary>
        public IEnumerable<UEMDeviceDomain> Get(IEnumerable<string> ids)
        {
            var whereExpression = string.Format("[Expression-ObjectID] in ({0})", string.Join(",", ids.Select(id => "'" + EscapeValue(id) + "'")));
            return GetByWhereExpression(whereExpression);
        }

        /// <summary>
        /// Doubling a single quote is the SQL way to keep it inside a quoted literal, so the value
        /// cannot end the literal early. Null stays null.
        /// </summary>
        private static string EscapeValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
