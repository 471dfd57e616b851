/*
 * Serves software data for license management: it turns database queries into product summaries,
 * statistics and template comparisons, and passes write operations to a lazily resolved ISoftware.
 * GetSoftwareProductInfo fans out to private count and grouping helpers; some use one software
 * object id, others a list of row ids that can widen to every row sharing the product's name and
 * manufacturer. The LIS methods find an enabled update connector, register a scan request, signal
 * the injected notification service, and later render the run's XML result as localized text.
 * Template methods compare a software row with its LIS template and turn the differences into
 * AttributeChanges, which ApplyTemplateToSoftware converts back into SoftwareChanges.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Xml;
using talnerex.LicenseManager.BizLogic.Common.DataContracts;
using System.Xml.Schema;
using Valnonex.Common;
using Valnonex.DataProcessing.Contracts;
using Valnonex.DataProcessing.Core;
using Valnonex.Hosting.Contracts;
using Valnonex.LicenseManager.BizLogic.Helpers;
using Valnonex.Persistence.Contracts;
using talnerex.LicenseManager.BizLogic.Common.ServiceContracts;
using talnerex.LicenseManager.BizLogic.Components;
using static talnerex.LicenseManager.BizLogic.LogHelper;
using talnerex.LicenseManager.BizLogic.Repository;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Command;
using talnerex.SPS.DataLayer.DataReader;
using talnerex.SPS.DataLayer.Transaction;
using talnerex.SPS.Security;
using talnerex.SPS.Utility.GlobalConfiguration;
using LisState = talnerex.LicenseManager.BizLogic.Common.DataContracts.LisState;
using RelationStatus = talnerex.LicenseManager.BizLogic.Common.DataContracts.RelationStatus;
using SoftwareChanges = talnerex.LicenseManager.BizLogic.Common.DataContracts.SoftwareChanges;
using SoftwareInfo = Valnonex.Contracts.LicenseManagement.DataContracts.SoftwareInfo;

namespace Valnonex.LicenseManager.BizLogic.Services
{
    using Valnonex.Contracts.LicenseManagement.ServiceContracts;
    using Valnonex.ServiceRepository.Contracts;

    using LicenseModelDemandSummary = Valnonex.Contracts.LicenseManagement.DataContracts.LicenseModelDemandSummary;
    using LisDataUpdateStatus = Valnonex.Contracts.LicenseManagement.DataContracts.LisDataUpdateStatus;
    using LisDataUpdateStepStatus = Valnonex.Contracts.LicenseManagement.DataContracts.LisDataUpdateStepStatus;
    using SoftwareProductInfo = Valnonex.Contracts.LicenseManagement.DataContracts.SoftwareProductInfo;
    using UsageStatusRecord = Valnonex.Contracts.LicenseManagement.DataContracts.UsageStatusRecord;
    using AttributeChange = Valnonex.Contracts.LicenseManagement.DataContracts.AttributeChange;
    using RunLisUpdateParameters = Valnonex.Contracts.LicenseManagement.DataContracts.RunLisUpdateParameters;
    using LisDataStatistics = Valnonex.Contracts.LicenseManagement.DataContracts.LisDataStatistics;
    using ApplySoftwareTemplateParameters = Valnonex.Contracts.LicenseManagement.DataContracts.ApplySoftwareTemplateParameters;
    using SoftwareTemplateChanges = Valnonex.Contracts.LicenseManagement.DataContracts.SoftwareTemplateChanges;
    using Software = talnerex.LicenseManager.BizLogic.Common.DataContracts.Software;
    using SoftwareStat = Valnonex.Contracts.LicenseManagement.DataContracts.SoftwareStat;
    using LisDownloadResult = Valnonex.Inventory.Contracts.LisUpdateResult;
    using LisUpdateSettings = Valnonex.Inventory.Contracts.Commands.LisUpdateSettings;
    using ScanDeviceInventoryRequest = Valnonex.Inventory.Contracts.Commands.ScanDeviceInventoryRequest;

    public class SoftwareDataService : ISoftwareDataService
    {
        #region Constants and Fields

        /// <summary>
        /// Class and type ids are resolved from schema names once, when the type is first used, and
        /// are shared by all instances. The fragment loads and update commands below use these ids
        /// so the name lookup is not repeated on each call.
        /// </summary>
        private static readonly Guid LCMLicenseDemandClassBaseId =
            SPSDataEngineSchemaReader.ClassGetIDFromName("LCMLicenseDemandClassBase");

        private static readonly Guid SPSSoftwareClassBaseId =
            SPSDataEngineSchemaReader.ClassGetIDFromName("SPSSoftwareClassBase");

        private static readonly Guid SPSLisUpdateConnectorConfigurationClassBaseId =
            SPSDataEngineSchemaReader.ClassGetIDFromName("SPSLisUpdateConnectorConfigurationClassBase");

        private static readonly Guid SPSSoftwareTypeId = SPSDataEngineSchemaReader.TypeGetIDFromName("SPSSoftwareType");

        /// <summary>
        /// Display expressions read from schema metadata for suppliers and license models.
        /// GetSoftwareTemplateChanges splices them into brackets after a relation column, so the
        /// related object's display text is loaded under a DisplayString alias for both the
        /// software row and the template row.
        /// </summary>
        private static readonly string ManufacturerDisplayString =
            SPSDataEngineSchemaReader.ClassGetMetaInfo("SPSSupplierClassBase", "DisplayExpression");

        private static readonly string LicenseModelDisplayString =
            SPSDataEngineSchemaReader.ClassGetMetaInfo("LCMLicenseModelClassBase", "DisplayExpression");

        /// <summary>
        /// Backing field for the Service property; it stays null until the first call that needs
        /// ISoftware, then holds the resolved instance for the rest of this object's life.
        /// </summary>
        private ISoftware _softwareService;

        /// <summary>
        /// Injected through the constructor; RunLisUpdate calls StartOperation on it after a scan
        /// request has been registered.
        /// </summary>
        private readonly ILisUpdateNotificationService _lisNotification;

        #endregion

        #region Properties

        /// <summary>
        /// Looks up a resource string scoped to this type. Keys such as Licensed, Missing, Used or
        /// UpdateFailed become the visible labels in usage records and in LIS result text.
        /// </summary>
        private string GetLocalizationString(string id)
        {
            return Resources.GRM.GetString(typeof(SoftwareDataService), id);
        }

        /// <summary>
        /// Formats a localized template with the arguments using the current culture.
        /// ParseLISLastResultDetails passes detail text already prefixed with a newline, so the
        /// detail appears on its own line inside the template.
        /// </summary>
        private string GetLocalizationString(string id, params object[] args)
        {
            return string.Format(Resources.GRM.GetString(typeof(SoftwareDataService), id), args);
        }

        /// <summary>
        /// Lazy accessor for ISoftware: the container is asked only on first access and the result
        /// is cached in _softwareService, so the constructor does not need the container to be
        /// ready. Every write operation in this class goes through this property.
        /// </summary>
        private ISoftware Service
        {
            get
            {
                return this._softwareService
                       ?? (this._softwareService = ContainerFactory.Resolver.Get<ISoftware>());
            }
        }
        #endregion

        /// <summary>
        /// Only the notification service is injected; ISoftware is resolved later through the
        /// Service property.
        /// </summary>
        public SoftwareDataService(ILisUpdateNotificationService lisNotification)
        {
            _lisNotification = lisNotification;
        }

        /// <summary>
        /// Builds the product page summary for one software object. With aggregatedComplianceStatus
        /// false, the id list holds only this row's Id; with true, it holds every software row with
        /// the same name and manufacturer. Inventory, compliance, unconfirmed demands, workflow
        /// count, compliance percentage and the license-model summary use that list, while IsUsed
        /// and the requisition and rejection counts use only the single object id.
        /// </summary>
        public SoftwareProductInfo GetSoftwareProductInfo(Guid softwareObjectId, bool aggregatedComplianceStatus)
        {
            // Loads one software row by object id. ObjectId is aliased from [Expression-ObjectID]
            // so CreateSoftwareFilter can use it, and Name and Manufacturer are loaded for the
            // aggregation filter.
            var softwareProduct = SoftwareRepository.GetSingleSoftwareOrDefault(
                "Name, Manufacturer, AssignedCount, DemandCount, [Expression-ObjectID] as ObjectId, Id",
                string.Format("[Expression-ObjectID] = '{0}'", softwareObjectId));

            var softwareProductIdList = new List<Guid> { softwareProduct.Id };
            if (aggregatedComplianceStatus)
            {
                // ToList runs the lazy id query once, so each helper below receives the same
                // materialized list instead of re-running the database query on every enumeration.
                softwareProductIdList = GetAggregatedSoftwareIdList(softwareProduct).ToList();
            }

            // Inventory and compliance are iterators, so their queries run at the ToArray calls
            // here, and only records with a positive value end up in the arrays. Compliance is
            // already a string formatted with the invariant culture, or null when there is no
            // demand.
            var softwareProductInfo = new SoftwareProductInfo
                                              {
                                                  IsUsed = IsUsed(softwareObjectId).ToString(),
                                                  AssignedCount = softwareProduct.AssignedCount,
                                                  SoftwareInventory =
                                                      GatherInventory(softwareProductIdList).ToArray(),
                                                  SoftwareCompliance =
                                                      GatherCompliance(softwareProductIdList).ToArray(),
                                                  DemandCount = softwareProduct.DemandCount,
                                                  PendingRequisistionCount =
                                                      GetPendingRequisitionCount(softwareObjectId).ToString(),
                                                  PlannedRequisistionCount =
                                                      GetPlanedRequisitionCount(softwareObjectId).ToString(),
                                                  RejectedRequisitionCount =
                                                      GetRejectedDemandCount(softwareObjectId).ToString(),
                                                  RequestedRequisistionCount =
                                                      GetRequestedRequisitionCount(softwareObjectId).ToString(),
                                                  UnconfirmedDemands = GetUnconfirmedDemands(softwareProductIdList).ToString(),
                                                  WorkflowInstances =
                                                      GetWorkflowInstanceCount(softwareProductIdList).ToString(),
                                                  GlobalAutoSyncEnabled =
                                                      GlobalConfigurationProvider.Instance
                                                      .LicenseManagementConfiguration.EnableLISSynchronization
                                                      .ToString(),
                                                  RelevantLicenseComplianceStatuses =
                                                      GlobalConfigurationProvider.Instance.AssetManagementConfiguration
                                                      .RelevantForLicenseComplianceStatuses.InList(),
                                                  Compliance =
                                                      GetComplianceValue(softwareProduct, softwareProductIdList),
                                                  LicenseModelsSummary =
                                                      SoftwareLicenseSummaryService.GetLicenseModelsSummary(
                                                          softwareProductIdList).ToArray()
                                              };
            return softwareProductInfo;
        }

        /// <summary>
        /// Builds a where-clause fragment that matches the software's own object id and, when
        /// aggregating, also every row with the same Name and Manufacturer. Example with alias s,
        /// aggregated: (s.[Expression-ObjectID] = 'id' or (s.Name = 'Foo' and s.Manufacturer =
        /// 'Bar')). Without aggregation the second part is 1 = 0, so only the object id can match.
        /// An empty or null alias adds no prefix.
        /// </summary>
        private string CreateSoftwareFilter(string softwareAlias, Software software, bool aggregatedComplianceStatus)
        {
            softwareAlias = String.IsNullOrEmpty(softwareAlias) ? String.Empty : softwareAlias + ".";
            // Single quotes are doubled, so a name like Rock'n'Roll becomes Rock''n''Roll inside
            // the string literal. A null Name or Manufacturer gives a null argument, which
            // String.Format writes as empty text, so the test becomes = ''.
            var filter = aggregatedComplianceStatus
                             ? String.Format(
                                   "({0}Name = '{1}' and {2}Manufacturer = '{3}')",
                                    softwareAlias,
                                    software.Name?.Replace("'", "''"),
                                    softwareAlias,
                                    software.Manufacturer?.Replace("'", "''"))
                             : "1 = 0";
            return String.Format("({0}[Expression-ObjectID] = '{1}' or {2})", softwareAlias, software.ObjectId, filter);
        }

        /// <summary>
        /// Lazily yields the ID of every software row matched by the aggregated filter, which
        /// includes the given software itself. Nothing is queried until the sequence is enumerated.
        /// </summary>
        private IEnumerable<Guid> GetAggregatedSoftwareIdList(Software software)
        {
            var filter = CreateSoftwareFilter(String.Empty, software, true);
            var rowsCollection = DataLayerHelper.GetValuesCollection("SPSSoftwareClassBase", "ID", filter);
            foreach (DataRow row in rowsCollection)
                yield return ConvertHelper.ParseGuid(row["ID"]);
        }

        /// <summary>
        /// Returns the ratio of assigned to demanded count as a percentage string with at most two
        /// decimals, or null when there is no positive demand. For more than one id the counts are
        /// summed over all of them in one query; for a single id, or a null list, the counts
        /// already on the software object are used.
        /// </summary>
        private string GetComplianceValue(Software software, List<Guid> softwareIdList)
        {
            var assignedCount = software.AssignedCount;
            var demandCount = software.DemandCount;

            if (softwareIdList?.Count() > 1)
            {
                var inCondition = DataLayerHelper.BuildInCondition("ID", softwareIdList);
                var tableSw = FragmentRequestBase.SimpleLoad(SPSDataEngineSchemaReader.ClassGetIDFromName("SPSSoftwareClassBase"), "SUM(AssignedCount) as AssignedCount, SUM(DemandCount) as DemandCount", inCondition);
                assignedCount = ConvertHelper.ParseInt(tableSw.Rows[0]["AssignedCount"]);
                demandCount = ConvertHelper.ParseInt(tableSw.Rows[0]["DemandCount"]);
            }
            // A zero or negative demand would divide by zero or give a meaningless ratio, so null
            // tells the caller there is no compliance value.
            if (demandCount <= 0)
            {
                return null;
            }
            // Decimal arithmetic keeps the fraction: assigned 3 and demand 8 give 0.375, times
            // 10000 is 3750, rounded 3750, divided by 100 is 37.5. Assigned 1 and demand 3 give
            // 3333.33, rounded to 3333, so 33.33. Math.Round on decimal rounds midpoints to even,
            // and the invariant culture always prints a dot.
            return (Math.Round((decimal)assignedCount / demandCount * 10000) / 100).ToString(CultureInfo.InvariantCulture);
        }

        #region GetSoftwareInfo

        /// <summary>
        /// Sums license and demand figures for one software object, found by its object id through
        /// a subquery on SPSSoftwareClassBase. License rows supply Used, Unused and Available;
        /// demand rows supply Missing, Licensed and Required.
        /// </summary>
        public SoftwareStat SoftwareStatistic(Guid softwareId)
        {
            // The per-license columns follow the same rules as in GatherInventory. Of this table
            // only Used, Unused and AvailableCount feed the result.
            var swTable = FragmentRequestBase.SimpleLoad(SPSDataEngineSchemaReader.ClassGetIDFromName("SPSAssetClassLicense"),
                @"PurchasedCountInfinite, PurchasedCount, Id, 
										 T(SPSAssetClassLicenseState).State as State,
										 T(SPSAssetClassLicenseState).CountInfinite as CountInfinite, 
										 T(SPSAssetClassLicenseState).FreeCount as FreeCount, 
										 T(SPSAssetClassLicenseState).[Count] as [Count],
										 (Case When T(SPSAssetClassLicenseState).CountInfinite = 1 then 0 When T(SPSAssetClassLicenseState).[State] = 116 then 0 else PurchasedCount - T(SPSAssetClassLicenseState).[Count] end) as Invalid,
										 (Case When T(SPSAssetClassLicenseState).CountInfinite = 1 then 0 When T(SPSAssetClassLicenseState).[State] = 116 then PurchasedCount - ISNULL(Subquery(SPSAssetClassLicenseBaseLicense AS up, SUM(up.[Count]), up.BaseLicense = base.ID), 0) else 0 end) as Expired,
										(Case When T(SPSAssetClassLicenseState).CountInfinite = 1 then Subquery(LCMLicenseDemandClassLicenseAssignment AS lds, ISNULL(SUM(lds.[Count]), 0), lds.AssignedLicense = base.ID) else T(SPSAssetClassLicenseState).AvailableCount - T(SPSAssetClassLicenseState).FreeCount end) as Used,
										(Case When T(SPSAssetClassLicenseState).CountInfinite = 1 then null else T(SPSAssetClassLicenseState).[FreeCount] end) as Unused,
										 UsageValidUntil as Expiration,
										 T(SPSAssetClassLicenseState).AvailableCount as AvailableCount,
										 LicenseModel.Name as LM",
                String.Format("Software in subquery(SPSSoftwareClassBase as soft, soft.id, soft.[Expression-ObjectID]='{0}')", softwareId));

            var demTable = FragmentRequestBase.SimpleLoad(SPSDataEngineSchemaReader.ClassGetIDFromName("LCMLicenseDemandClassBase"),
                @"T(LCMLicenseDemandClassState).MissingLicensesCount as Missing,
					T(LCMLicenseDemandClassState).State as State,
					id,
					T(LCMLicenseDemandClassState).AssignedLicensesCount as Licensed,
					[Count] as Required,
					LicenseModel.Name as LM",
                String.Format("Software in subquery(SPSSoftwareClassBase as soft, soft.id, soft.[Expression-ObjectID]='{0}')", softwareId));

            // Unused is read as nullable and defaults to 0 because the query returns null for
            // licenses with an unlimited count. Such licenses add nothing to Unused but still add
            // their assignment total to Used.
            return new SoftwareStat
            {
                Missing = demTable.AsEnumerable().Sum(c => c.Field<int>("Missing")),
                Licensed = demTable.AsEnumerable().Sum(c => c.Field<int>("Licensed")),
                Required = demTable.AsEnumerable().Sum(c => c.Field<int>("Required")),
                Used =swTable.AsEnumerable().Sum(c => c.Field<int>("Used")),
                Unused =swTable.AsEnumerable().Sum(c => c.Field<int?>("Unused").GetValueOrDefault()),
                Available =swTable.AsEnumerable().Sum(c => c.Field<int>("AvailableCount")),
            };
        }

        /// <summary>
        /// Produces compliance records per license model for the given software ids: Licensed,
        /// Missing and Rejected. Each record carries the model name as Id, a localized label as
        /// Key, a summed Value, and Items, a comma list of the contributing row ids in quotes such
        /// as 'id1','id2'. Only records with Value above 0 are yielded, and nothing is loaded until
        /// the result is enumerated.
        /// </summary>
        private IEnumerable<UsageStatusRecord> GatherCompliance(IEnumerable<Guid> softwareIdList)
        {
            var demand = GetSoftwareComplianceStatusDemands(softwareIdList);
            // Rejected sums Required for rows whose State is 105; a null State is replaced by 101
            // first, so it never counts. Example: in model M, a row with state 105 and Required 4
            // and a row with null state and Required 2 give Rejected 4, with Items listing only
            // the first row.
            var countByLicenseModel =
                demand.AsEnumerable().GroupBy(c => c.Field<string>("LM")).Select(
                    lm => new
                    {
                        StatInfo =
                            new[]
                        {
                            new UsageStatusRecord
                            {
                                // Items lists only rows that contributed a positive amount, so a
                                // demand with 0 licensed does not appear in the Licensed list even
                                // though it belongs to the group.
                                Id = lm.Key,
                                Key = GetLocalizationString("Licensed"),
                                Value = lm.Sum(s => s.Field<int?>("Licensed").GetValueOrDefault()),
                                Items =
                                    string.Join(
                                        ",",
                                        lm.Where(used => used.Field<int?>("Licensed") > 0).Select(
                                            id => "'" + id.Field<Guid>("id") + "'").ToArray())
                            },
                            new UsageStatusRecord
                            {
                                Id = lm.Key,
                                Key = GetLocalizationString("Missing"),
                                Value = lm.Sum(s => s.Field<int?>("Missing").GetValueOrDefault()),
                                Items =
                                    string.Join(
                                        ",",
                                        lm.Where(used => used.Field<int?>("Missing") > 0).Select(
                                            id => "'" + id.Field<Guid>("id") + "'").ToArray())
                            },
                            new UsageStatusRecord
                            {
                                Id = lm.Key,
                                Key = GetLocalizationString("Rejected"),
                                Value = lm.Where(stat => stat.Field<int?>("State").GetValueOrDefault(101) == 105).Sum(
                                        s => s.Field<int>("Required")),
                                Items =
                                    string.Join(
                                        ",",
                                        lm.Where(used => used.Field<int?>("State").GetValueOrDefault(101) == 105 && used.Field<int?>("Required") > 0).Select(
                                            id => "'" + id.Field<Guid>("id") + "'").ToArray())
                            }
                        }
                    });
            // Groups follow the ascending model-name order of the loaded rows, and within a model
            // the order is Licensed, Missing, Rejected.
            foreach (var licenseModel in countByLicenseModel)
            {
                foreach (var record in licenseModel.StatInfo)
                {
                    // Zero totals are dropped, so a model with no missing licenses shows no
                    // Missing entry, and a model whose three totals are all 0 yields nothing.
                    if (record.Value > 0)
                    {
                        yield return record;
                    }
                }
            }
        }

        /// <summary>
        /// Loads demand rows whose Software is in the id list, sorted by license model name
        /// ascending, which fixes the group order in GatherCompliance.
        /// </summary>
        private DataTable GetSoftwareComplianceStatusDemands(IEnumerable<Guid> softwareIdList)
        {
            var productCondition = DataLayerHelper.BuildInCondition("Software", softwareIdList);

            return FragmentRequestBase.BasicLoad(SPSDataEngineSchemaReader.ClassGetIDFromName("LCMLicenseDemandClassBase"), @"T(LCMLicenseDemandClassState).MissingLicensesCount as Missing,
					T(LCMLicenseDemandClassState).State as State,
					T(LCMLicenseDemandClassState).AssignedLicensesCount as Licensed,
					[Count] as Required,
					LicenseModel.Name as LM", productCondition, 0, 0, new[] { "LM", "ASC" }, null);
        }

        /// <summary>
        /// Produces inventory records per license model for the given software ids: Used, Unused,
        /// Expired and Invalid. They are built the same way as in GatherCompliance, with Items
        /// listing the license rows that contributed a positive amount. Zero totals are skipped and
        /// evaluation is deferred until enumeration.
        /// </summary>
        private IEnumerable<UsageStatusRecord> GatherInventory(IEnumerable<Guid> softwareIds)
        {
            var productCondition = DataLayerHelper.BuildInCondition("Software", softwareIds);

            // For unlimited licenses Invalid and Expired are 0, Used is the sum of demand
            // assignment counts on that license and Unused is null. Otherwise, with State 116,
            // Invalid is 0 and Expired is PurchasedCount minus the counts of licenses naming it as
            // BaseLicense; with any other state, Invalid is PurchasedCount minus Count and Expired
            // is 0. Used is AvailableCount minus FreeCount and Unused is FreeCount: Available 10
            // and Free 3 give Used 7, Unused 3.
            var swTable = FragmentRequestBase.SimpleLoad(SPSDataEngineSchemaReader.ClassGetIDFromName("SPSAssetClassLicense"),
                @"PurchasedCountInfinite, PurchasedCount, Id, 
										 T(SPSAssetClassLicenseState).State as State,
										 T(SPSAssetClassLicenseState).CountInfinite as CountInfinite, 
										 T(SPSAssetClassLicenseState).FreeCount as FreeCount, 
										 T(SPSAssetClassLicenseState).[Count] as [Count],
										 (Case When T(SPSAssetClassLicenseState).CountInfinite = 1 then 0 When T(SPSAssetClassLicenseState).[State] = 116 then 0 else PurchasedCount - T(SPSAssetClassLicenseState).[Count] end) as Invalid,
										 (Case When T(SPSAssetClassLicenseState).CountInfinite = 1 then 0 When T(SPSAssetClassLicenseState).[State] = 116 then PurchasedCount - ISNULL(Subquery(SPSAssetClassLicenseBaseLicense AS up, SUM(up.[Count]), up.BaseLicense = base.ID), 0) else 0 end) as Expired,
										(Case When T(SPSAssetClassLicenseState).CountInfinite = 1 then Subquery(LCMLicenseDemandClassLicenseAssignment AS lds, ISNULL(SUM(lds.[Count]), 0), lds.AssignedLicense = base.ID) else T(SPSAssetClassLicenseState).AvailableCount - T(SPSAssetClassLicenseState).FreeCount end) as Used,
										(Case When T(SPSAssetClassLicenseState).CountInfinite = 1 then null else T(SPSAssetClassLicenseState).[FreeCount] end) as Unused,
										 UsageValidUntil as Expiration,
										 T(SPSAssetClassLicenseState).AvailableCount as AvailableCount,
										 LicenseModel.Name as LM",
                                                            productCondition);

            // Rows are grouped by license model name; LINQ GroupBy allows a null key, so rows
            // without a model form their own group with a null Id.
            var countByLicenseModel = swTable.AsEnumerable().GroupBy(c => c.Field<string>("LM")).Select(
                lm => new
                {
                    StatInfo =
                        new[]
                        {
                            new UsageStatusRecord
                            {
                                Id = lm.Key,
                                Key = GetLocalizationString("Used"),
                                Value = lm.Sum(s => s.Field<int?>("Used").GetValueOrDefault()),
                                Items =
                                    string.Join(
                                        ",",
                                        lm.Where(used => used.Field<int?>("Used") > 0).Select(
                                            id => "'" + id.Field<Guid>("id") + "'").ToArray())
                            },
                            new UsageStatusRecord
                            {
                                Id = lm.Key,
                                Key = GetLocalizationString("Unused"),
                                Value = lm.Sum(s => s.Field<int?>("Unused").GetValueOrDefault()),
                                Items =
                                    string.Join(
                                        ",",
                                        lm.Where(used => used.Field<int?>("Unused") > 0).Select(
                                            id => "'" + id.Field<Guid>("id") + "'").ToArray())
                            },
                            new UsageStatusRecord
                            {
                                Id = lm.Key,
                                Key = GetLocalizationString("Expired"),
                                Value = lm.Sum(s => s.Field<int?>("Expired").GetValueOrDefault()),
                                Items =
                                    string.Join(
                                        ",",
                                        lm.Where(used => used.Field<int?>("Expired") > 0).Select(
                                            id => "'" + id.Field<Guid>("id") + "'").ToArray())
                            },
                            new UsageStatusRecord
                            {
                                Id = lm.Key,
                                Key = GetLocalizationString("Invalid"),
                                Value = lm.Sum(s => s.Field<int?>("Invalid").GetValueOrDefault()),
                                Items =
                                    string.Join(
                                        ",",
                                        lm.Where(used => used.Field<int?>("Invalid") > 0).Select(
                                            id => "'" + id.Field<Guid>("id") + "'").ToArray())
                            }
                        }
                });
            // Within each model the order is Used, Unused, Expired, Invalid, with zero totals left
            // out.
            foreach (var licenseModel in countByLicenseModel)
            {
                foreach (var record in licenseModel.StatInfo)
                {
                    if (record.Value > 0)
                    {
                        yield return record;
                    }
                }
            }
        }


        #endregion
        #region LIS

        /// <summary>
        /// Collects counts about LIS catalog content plus the last update time. Each count query is
        /// converted with a default of 0, so a missing or unparsable value shows as 0 instead of
        /// failing.
        /// </summary>
        public LisDataStatistics GatherLISDataStatistics()
        {
            var result = new LisDataStatistics();

            var lastUpdateTime = DateTime.MinValue;
            // The last update time comes from a stored info object; if none is stored, LastUpdate
            // stays DateTime.MinValue.
            var lisUpdateInfo =
                (LisCatalog.LisUpdateStorageInfo)
                StorageHelper.GetInfo(
                    LisCatalog.LisUpdateStorageInfo.StorageKey,
                    typeof(LisCatalog.LisUpdateStorageInfo));
            if (lisUpdateInfo != null)
            {
                lastUpdateTime = lisUpdateInfo.LisUpdateDate;
                // When a real date is stored, it is copied into LisUpdateDate of every LIS update
                // connector configuration row, since the where clause 1=1 matches them all.
                // Reading the statistics therefore also writes to the database.
                if (lisUpdateInfo.LisUpdateDate != DateTime.MinValue)
                {
                    UpdateQueryCommand cmd =
                        new UpdateQueryCommand(
                            SPSLisUpdateConnectorConfigurationClassBaseId,
                            "LisUpdateDate",
                            string.Format(
                                @"#{0:yyyy-MM-dd HH:mm:ss}# AS LisUpdateDate",
                                lastUpdateTime),
                            @"1=1");
                    DataLayerHelper.ExecuteCommand(cmd);
                }
            }
            result.LastUpdate = lastUpdateTime;

            // Counts match entries not flagged obsolete; ISNULL treats a null flag as 0, so rows
            // without the flag are counted too.
            var fingerprintsCount =
                ConvertHelper.ParseInt(
                    DataLayerHelper.GetValue(
                        "LISApplicationMatchEntryClassBase",
                        "Count(*) as result",
                        "ISNULL(obsolete, 0) = 0"),
                    0);
            result.FingerprintTemplatesCount = fingerprintsCount;

            // Counts applications classified through a LIS match entry, joined on ClassifiedUsing,
            // limited to rows where GlobalApp is null.
            var fingerprintsClassifiedCount =
                ConvertHelper.ParseInt(
                    DataLayerHelper.GetValue(
                        @"SPSApplicationClassBase app 
					inner join LISApplicationMatchEntryClassBase lis on lis.id = app.classifiedusing",
                        "Count(*) as result",
                        "GlobalApp is NULL"),
                    0);
            result.FingerprintClassficationCount = fingerprintsClassifiedCount;

            var catalogItemsCount =
                ConvertHelper.ParseInt(
                    DataLayerHelper.GetValue(
                        "LISLicenseCatalogItemClassBase",
                        "Count(*) as result",
                        "isnull(obsolete,0) = 0"),
                    0);
            result.CatalogItemTemplatesCount = catalogItemsCount;

            // In a SQL LIKE pattern the underscore matches any single character, so this excludes
            // every PID of at least four characters that starts with IGN, as well as obsolete
            // templates.
            var softwareTemplatesCount =
                ConvertHelper.ParseInt(
                    DataLayerHelper.GetValue(
                        "LISSoftwareProductClassBase",
                        "Count(*) as result",
                        "ISNULL(obsolete, 0) = 0 and PID NOT like 'IGN_%'"),
                    0);
            result.SoftwareTemplatesCount = softwareTemplatesCount;

            // Publishers and license models count only when they carry a SourceID and are not
            // obsolete; license program types below need only a SourceID.
            var publishersCount =
                ConvertHelper.ParseInt(
                    DataLayerHelper.GetValue(
                        "SPSSupplierClassBase",
                        "Count(*) as result",
                        "SourceID is not null and ISNULL(Obsolete,0) = 0"),
                    0);
            result.PublishersCount = publishersCount;

            var licenseModelsCount =
                ConvertHelper.ParseInt(
                    DataLayerHelper.GetValue(
                        "LCMLicenseModelClassBase",
                        "Count(*) as result",
                        "SourceID IS NOT NULL and ISNULL(Obsolete,0) = 0"),
                    0);
            result.LicenseModelsCount = licenseModelsCount;

            var licenseProgramTypesCount =
                ConvertHelper.ParseInt(
                    DataLayerHelper.GetValue(
                        "LISVolumeLicenseAgreementClassBase",
                        "Count(*) as result",
                        "SourceID IS NOT NULL"),
                    0);
            result.LicenseProgramTypesCount = licenseProgramTypesCount;

            // Downgrade and suite counts are relation rows touching at least one non-obsolete
            // template. PremiumDataInstalled checks template attributes that DeleteLISPremiumData
            // clears.
            result.SoftwareDowngradesCount = GetSoftwareDowngradesCount();
            result.SoftwareSuitesCount = GetSoftwareSuitesCount();

            result.PremiumDataInstalled = IsPremiumDataInstalled();

            return result;
        }

        /// <summary>
        /// Starts a LIS update by queuing a scan request for the agent of the enabled LIS connector
        /// configuration. The request flags come from the caller, except SendClassifiedData, which
        /// follows the co-authoring certificate check, and ServerHost, which comes from
        /// configuration.
        /// </summary>
        public void RunLisUpdate(RunLisUpdateParameters param)
        {
            var updateConfig = this.GetLisUpdateConfiguration();

            // Without an enabled configuration there is no agent to send to, so the call fails
            // with a localized exception before anything is registered.
            if (updateConfig == null)
            {
                throw new PandoraException(
                    this.GetLocalizationString("RunLISUpdate.ProviderNotConfigured"));
            }

            // The column names must match the aliases AgentID and ConfigFormObjectID selected in
            // GetLisUpdateConfiguration.
            var configurationId = ConvertHelper.ParseGuid(updateConfig["ConfigFormObjectID"]);
            var agentId = ConvertHelper.ParseGuid(updateConfig["AgentID"]);

            var scanDeviceInventoryRequest = new ScanDeviceInventoryRequest
                                                 {
                                                     ConfigurationId = configurationId,
                                                     TargetMessage = "Valnonex.LisUpdate",
                                                     Scope = "Valnonex.LisUpdate.All",
                                                     Settings = new LisUpdateSettings
                                                                    {
                                                                        DownloadFullPack = param.DownloadFullPack,
                                                                        NoDownload = param.NoDownload,
                                                                        SendFingerprints = param.SendFingerprints,
                                                                        SendLicenses = param.SendLicenses,
                                                                        SendClassifiedData = this.IsLisCoAuthoringCertificateValid(),
                                                                        ServerHost = ConfigHelper.GetLisServerHostUrl()
                                                                    }
                                                 };

            // Registration runs inside a business-logic security context that is disposed when the
            // block ends. The last argument is the configuration id as a string, or null when the
            // id is Guid.Empty.
            using (new SpsBizLogicSecurityContext())
            {
                MessageCommandBroker.RegisterCommand(
                    scanDeviceInventoryRequest,
                    configurationId,
                    agentId,
                    configurationId != Guid.Empty ? configurationId.ToString() : null);
            }

            // The notification is raised only after the command was registered, and outside the
            // security context; if registration throws, no operation start is reported.
            _lisNotification.StartOperation(configurationId);
        }

        /// <summary>
        /// True when GetLisUpdateConfiguration finds at least one matching row.
        /// </summary>
        public bool IsLisUpdateConfigured()
        {
            return GetLisUpdateConfiguration() != null;
        }

        public bool IsLisCoAuthoringCertificateValid()
        {
            return LisCatalog.Instance.IsLisCoAuthoringCertificateValid();
        }

        /// <summary>
        /// Returns the first row of enabled generic connector configurations whose connector uses
        /// the LIS update configuration type and has state 10, or null when none match. No sort is
        /// set, so with several matches the row returned is whichever comes first in the loaded
        /// table.
        /// </summary>
        private DataRow GetLisUpdateConfiguration()
        {
            using (new SpsBizLogicSecurityContext())
            {
                // Security and type-id helper columns are suppressed and duplicate rows removed,
                // so the loaded table holds the selected aliases without those helper columns.
                var frLisConfig = new FragmentRequestReport(SPSDataEngineSchemaReader.ClassGetIDFromName("SPSGenericConnectorConfigurationClassBase"), @"
				Agent AS AgentID,
				[Expression-ObjectID] AS ConfigFormObjectID,
				T(SPSLisUpdateConnectorConfigurationClassBase).OperationId as OperationId, 
				Connector.T(SPSCommonClassBase).State as ConnectorState")
                {
                    Where = string.Format(@"Connector.ConfigurationCI = 'SPSGenericConnectorConfigurationTypeLisUpdate' AND Connector.T(SPSCommonClassBase).State = {0} AND Enabled = 1", 10),
                    AllowDistinct = true,
                    SuppressSecurityColumns = true,
                    SuppressTypeIDHelperColumn = true
                };
                frLisConfig.Load();
                var tableLisConfig = frLisConfig.DataSet.Tables[frLisConfig.SelectTableName];

                // The DataRow is returned after the security context is disposed; it lives in the
                // loaded DataSet, so reading its values later does not go back to the database.
                if (tableLisConfig.Rows.Count > 0)
                {
                    return tableLisConfig.Rows[0];
                }
            }
            return null;
        }

        /// <summary>
        /// Turns the URL-encoded XML result of a LIS update into localized, multi-line text. Empty
        /// input gives an empty string. If the result has errors, only the error section is
        /// produced. Otherwise an upload paragraph, a blank line and a download paragraph are
        /// written, stopping after the upload part when downloading was switched off. Any failure,
        /// including invalid XML, ends as a PandoraException.
        /// </summary>
        public string ParseLISLastResultDetails(string resultDetailsXml)
        {
            StringBuilder result = new StringBuilder();

            try
            {
                if (string.IsNullOrEmpty(resultDetailsXml))
                {
                    return result.ToString();
                }

                // The XML arrives URL-encoded and is decoded before parsing. The current thread
                // culture and the #,##0 pattern format every number, so 1234.6 prints as 1,235
                // under an English culture.
                resultDetailsXml = WebUtility.UrlDecode(resultDetailsXml);
                CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
                string format = "#,##0";

                LisDownloadResult downloadResult = this.GetObjectFromString<LisDownloadResult>(resultDetailsXml);

                // Each error contributes its message, its localized details and its localized
                // solution when present, then a blank line. The collected text is inserted into
                // the UpdateFailed template after a newline, and nothing else is reported.
                if (downloadResult.Errors != null && downloadResult.Errors.Count > 0)
                {
                    string errors = string.Empty;
                    foreach (Valnonex.Inventory.Contracts.LisUpdateError error in downloadResult.Errors)
                    {
                        if (!string.IsNullOrEmpty(error.Message))
                        {
                            errors += error.Message + Environment.NewLine;
                        }

                        if (!string.IsNullOrEmpty(error.Details))
                        {
                            errors += this.GetLocalizationString(
                                          "ErrorDetails",
                                           Environment.NewLine + error.Details) + Environment.NewLine;
                        }

                        if (!string.IsNullOrEmpty(error.Solution))
                        {
                            errors += this.GetLocalizationString(
                                          "PossibleSolution",
                                          Environment.NewLine + error.Solution) + Environment.NewLine;
                        }

                        errors += Environment.NewLine;
                    }

                    result.AppendFormat(this.GetLocalizationString("UpdateFailed") + Environment.NewLine, Environment.NewLine + errors);
                    return result.ToString();
                }
               
                // Settings is cast to LisUpdateSettings; a different runtime type throws, and the
                // catch turns that into a PandoraException.
                LisUpdateSettings lisUpdateSettings = (LisUpdateSettings)downloadResult.Settings;
                // The label names what was sent: Fingerprints, License, or both joined as
                // Fingerprints, License.
                if (lisUpdateSettings.SendFingerprints || lisUpdateSettings.SendLicenses)
                {
                    string dataTypesLabel = string.Empty;
                    if (lisUpdateSettings.SendFingerprints)
                    {
                        dataTypesLabel = this.GetLocalizationString("Fingerprints");
                    }

                    if (lisUpdateSettings.SendLicenses)
                    {
                        if (!string.IsNullOrEmpty(dataTypesLabel))
                        {
                            dataTypesLabel += ", ";
                        }

                        dataTypesLabel += this.GetLocalizationString("License");
                    }

                    // Records are shown when there are any or when no size is known, and the size
                    // in KB is appended or shown alone. Examples: 1200 records and 350 KB give
                    // 1,200 (350 KB); 0 records and 40 KB give 40 KB; 0 records and 0 KB give 0.
                    string uploadCount = downloadResult.SentRecords > 0 || downloadResult.SentDataLengthInKB == 0
                                             ? downloadResult.SentRecords.ToString(format, currentCulture)
                                             : string.Empty;
                    if (downloadResult.SentDataLengthInKB > 0)
                    {
                        uploadCount = downloadResult.SentRecords > 0
                                          ? uploadCount + " (" + downloadResult.SentDataLengthInKB.ToString(format, currentCulture) + " KB)"
                                          : downloadResult.SentDataLengthInKB.ToString(format, currentCulture) + " KB";
                    }

                    // The elapsed upload time is shown in whole seconds, so 12.6 seconds appears
                    // as 13.
                    result.AppendFormat(
                        this.GetLocalizationString("UploadDataResult") + Environment.NewLine,
                        dataTypesLabel,
                        Environment.NewLine + uploadCount,
                        (downloadResult.UploadEnd - downloadResult.UploadStart).TotalSeconds.ToString(format, currentCulture));
                }
                else
                {
                    result.AppendFormat(this.GetLocalizationString("NoUpload") + Environment.NewLine);
                }
                
                // Separates the upload paragraph from the download paragraph; one of the two
                // branches above has always appended a line by this point.
                if (result.Length > 0)
                {
                    result.Append(Environment.NewLine);
                }

                // When downloading was switched off, the text ends with that notice and no
                // download figures are reported.
                if (lisUpdateSettings.NoDownload)
                {
                    result.Append(this.GetLocalizationString("NoDowload") + Environment.NewLine);
                    return result.ToString();
                }

                if (lisUpdateSettings.DownloadFullPack)
                {
                    result.Append(this.GetLocalizationString("FullPackActivated") + Environment.NewLine);
                }

                result.AppendFormat(this.GetLocalizationString("DownloadResult") + Environment.NewLine);
                // A full pack with no received records reports only the elapsed time; otherwise
                // the record and size text is built with the same rules as the upload count.
                if (lisUpdateSettings.DownloadFullPack && downloadResult.ReceivedRecords == 0)
                {
                    result.AppendFormat(
                        this.GetLocalizationString("DownloadDetailsFullPack"),
                        (downloadResult.DownloadEnd - downloadResult.DownloadStart).TotalSeconds.ToString(format, currentCulture));
                }
                else
                {
                    string count = downloadResult.ReceivedRecords > 0 || downloadResult.ReceivedDataLengthInKB == 0
                                       ? downloadResult.ReceivedRecords.ToString(format, currentCulture)
                                       : string.Empty;
                    if (downloadResult.ReceivedDataLengthInKB > 0)
                    {
                        count = downloadResult.ReceivedRecords > 0
                                    ? count + " (" + downloadResult.ReceivedDataLengthInKB.ToString(format, currentCulture) + " KB)"
                                    : downloadResult.ReceivedDataLengthInKB.ToString(format, currentCulture) + " KB";
                    }

                    result.AppendFormat(
                        this.GetLocalizationString("DownloadDetailsWithRecords"), 
                        count,
                        (downloadResult.DownloadEnd - downloadResult.DownloadStart).TotalSeconds.ToString(format, currentCulture));
                }
            }
            catch (Exception ex)
            {
                // The original exception is replaced by a PandoraException built from its message
                // alone, so its stack and inner exception are not carried along.
                throw new PandoraException(ex.Message);
            }

            return result.ToString();
        }

        /// <summary>
        /// Deserializes XML text into T with DataContractSerializer, validating against a schema
        /// generated from T unless validateSchema is false. Any failure, whether parsing,
        /// validation or a type mismatch, is wrapped in InvalidDataContractException with the
        /// original as inner exception.
        /// </summary>
        private T GetObjectFromString<T>(string content, bool validateSchema = true)
        {
            XmlReaderSettings settings = this.GetXmlReaderSettings<T>(validateSchema);
            try
            {
                using (XmlReader reader = XmlReader.Create(new StringReader(content), settings))
                {
                    DataContractSerializer ser = new DataContractSerializer(typeof(T));
                    return (T)ser.ReadObject(reader);
                }
            }
            catch (Exception exception)
            {
                throw new InvalidDataContractException("Invalid data contract. See inner exception for details.", exception);
            }
        }

        /// <summary>
        /// With validation on, the reader checks the document against the schemas exported for T,
        /// so elements that do not fit the contract fail during ReadObject. With it off, default
        /// settings apply and no schema is checked.
        /// </summary>
        private XmlReaderSettings GetXmlReaderSettings<T>(bool validateSchema)
        {
            XmlReaderSettings readerSettings = new XmlReaderSettings();
            if (validateSchema)
            {
                readerSettings.Schemas.Add(this.GetXmlSchemaSet(typeof(T)));
                readerSettings.ValidationType = ValidationType.Schema;
            }

            return readerSettings;
        }

        /// <summary>
        /// Exports XSD schemas for the contract type and the types it references, then compiles the
        /// set so it can be attached to reader settings. The set is built anew on every call.
        /// </summary>
        [SuppressMessage("Microsoft.Security.Xml", "CA3053:UseXmlSecureResolver", Justification = "no external schema references")]
        private XmlSchemaSet GetXmlSchemaSet(Type contract)
        {
            XsdDataContractExporter exporter = new XsdDataContractExporter();
            exporter.Export(contract);
            exporter.Schemas.Compile();
            return exporter.Schemas;
        }

        /// <summary>
        /// Builds a LIS upload package with fingerprints, licenses and classified data all
        /// requested, under a fresh transaction id each time, and returns the file it was written
        /// to. An empty package counts as failure and raises a localized exception instead of
        /// returning a file.
        /// </summary>
        public FileInfo PrepareUnclassifiedLisData()
        {
            var transactionId = Guid.NewGuid();

            var userDataContext = new talnerex.LicenseManager.LIS.Common.DataContracts.UserDataContext
                                        {
                                            Id = transactionId,
                                            SendFingerptints = true,
                                            SendLicenses = true,
                                            SendClassifiedData = true
                                        };

            talnerex.LicenseManager.LIS.Common.Package.PackageInfo packageInfo = LisTransfer.Instance.GeneratePackage(userDataContext);

            if (!packageInfo.IsEmpty)
            {
                return new FileInfo(packageInfo.FilePath);
            }

            throw new Valnonex.Common.PandoraException(this.GetLocalizationString("UclassifiedDataFile.IsNotGenerated"));
        }

        #endregion

        /// <summary>
        /// Sums the Count of demands in state 105 that belong to this software object. ISNULL on
        /// each Count and on the total makes no matching demand give 0, and ParseInt falls back to
        /// 0 as well.
        /// </summary>
        private int GetRejectedDemandCount(Guid softwareObjectId)
        {
            var rejectedDemandCount =
                DataLayerHelper.GetValue(
                    @"LCMLicenseDemandClassBase as cb
                  JOIN LCMLicenseDemandClassState cs on cs.[Expression-ObjectID] = cb.[Expression-ObjectID]
                    INNER JOIN SPSSoftwareClassBase sft on sft.ID = cb.Software",
                    "ISNULL(SUM(ISNULL(cb.[Count], 0)), 0) as [Count]",
                    String.Format(
                        "sft.[Expression-ObjectID] = '{0}' AND cs.State = {1}",
                        softwareObjectId,
                        105));
            return ConvertHelper.ParseInt(rejectedDemandCount, 0);
        }

        /// <summary>
        /// Counts contract items whose stock article is the order template entry of this software,
        /// where the parent contract's common record has state 10651. The two methods below use the
        /// item's own common record and states 10677 and 10678 instead.
        /// </summary>
        private int GetPlanedRequisitionCount(Guid softwareObjectId)
        {
            var planedRequisitionCount =
                DataLayerHelper.GetValue(
                    @"SPSContractItemClassBase as ci
                  INNER JOIN SPSContractClassBase ctr on ci.Contract = ctr.ID
                  INNER JOIN SPSCommonClassBase com on ctr.[Expression-ObjectID] = com.[Expression-ObjectID]
				  INNER JOIN SPSOrderTemplateClassEntry ent on ci.StockArticle = ent.ID
				  INNER JOIN SPSSoftwareClassBase sft on sft.[Expression-ObjectID] = ent.[Expression-ObjectID]",
                    "ISNULL(COUNT('x'), 0) as [Count]",
                    String.Format(
                        "sft.[Expression-ObjectID] = '{0}' AND com.State = {1}",
                        softwareObjectId,
                        10651));
            return ConvertHelper.ParseInt(planedRequisitionCount, 0);
        }

        /// <summary>
        /// Same join as the pending count apart from the state value; the state is read from the
        /// contract item's own common record, not from its contract.
        /// </summary>
        private int GetRequestedRequisitionCount(Guid softwareObjectId)
        {
            var requestedRequisitionCount =
                DataLayerHelper.GetValue(
                    @"SPSContractItemClassBase as ci
                  INNER JOIN SPSCommonClassBase com on ci.[Expression-ObjectID] = com.[Expression-ObjectID]
				  INNER JOIN SPSOrderTemplateClassEntry ent on ci.StockArticle = ent.ID
				  INNER JOIN SPSSoftwareClassBase sft on sft.[Expression-ObjectID] = ent.[Expression-ObjectID]",
                    "ISNULL(COUNT('x'), 0) as [Count]",
                    String.Format(
                        "sft.[Expression-ObjectID] = '{0}' AND com.State = {1}",
                        softwareObjectId,
                        10677));
            return ConvertHelper.ParseInt(requestedRequisitionCount, 0);
        }

        /// <summary>
        /// Identical to GetRequestedRequisitionCount apart from the state value 10678.
        /// </summary>
        private int GetPendingRequisitionCount(Guid softwareObjectId)
        {
            var pendingRequisitionCount =
                DataLayerHelper.GetValue(
                    @"SPSContractItemClassBase as ci
                  INNER JOIN SPSCommonClassBase com on ci.[Expression-ObjectID] = com.[Expression-ObjectID]
				  INNER JOIN SPSOrderTemplateClassEntry ent on ci.StockArticle = ent.ID
				  INNER JOIN SPSSoftwareClassBase sft on sft.[Expression-ObjectID] = ent.[Expression-ObjectID]",
                    "ISNULL(COUNT('x'), 0) as [Count]",
                    String.Format(
                        "sft.[Expression-ObjectID] = '{0}' AND com.State = {1}",
                        softwareObjectId,
                        10678));
            return ConvertHelper.ParseInt(pendingRequisitionCount, 0);
        }

        /// <summary>
        /// Counts process queue items not in state 2 whose root object is a license or a demand of
        /// any listed software. The IN condition on soft.Id drops items whose root matched neither
        /// join. The queue table is read with nolock, so the count does not wait on locks held by
        /// running work.
        /// </summary>
        private int GetWorkflowInstanceCount(IEnumerable<Guid> softwareIdList)
        {
            var productIdCondition = DataLayerHelper.BuildInCondition("soft.Id", softwareIdList);

            var isScheduledValue =
                DataLayerHelper.GetValue(
                    "[SPSProcessQueueClassItem] wi with (nolock)" + @"
						LEFT JOIN SPSAssetClassLicense lic ON wi.RootObjectID = lic.[Expression-ObjectID]
						LEFT JOIN LCMLicenseDemandClassBase dem ON wi.RootObjectID = dem.[Expression-ObjectID]
						LEFT JOIN SPSSoftwareClassBase soft ON soft.ID = lic.Software OR soft.ID = dem.Software",
                    "ISNULL(COUNT('x'), 0) as [Count]",
                    "wi.State <> 2 AND " + productIdCondition);

            return ConvertHelper.ParseInt(isScheduledValue, 0);
        }

        /// <summary>
        /// True when the software object has at least one license, at least one demand, or an
        /// InstallationCount above 0.
        /// </summary>
        private bool IsUsed(Guid softwareObjectId)
        {
            var frSw = FragmentRequestBase.SimpleLoad(SPSSoftwareClassBaseId, "count(DISTINCT, cast(ID, string)) as result",
                string.Format(@"[Expression-ObjectID] = '{0}' AND (EXISTS(SUBQUERY(SPSAssetClassLicense as lic, lic.ID, lic.Software = base.ID))
                                OR EXISTS(SUBQUERY(LCMLicenseDemandClassBase as dem, dem.ID, dem.Software = base.ID)) OR InstallationCount > 0)", softwareObjectId));
            return ConvertHelper.ParseInt(frSw.Rows[0]["result"], 0) > 0;
        }

        /// <summary>
        /// Counts demands of the listed software whose state is 101.
        /// </summary>
        private int GetUnconfirmedDemands(IEnumerable<Guid> softwareIdList)
        {
            var productCondition = DataLayerHelper.BuildInCondition("Software", softwareIdList);
            var condition = string.Format("({0}) AND T(LCMLicenseDemandClassState).State = {1}", productCondition, 101);
            var fr = FragmentRequestBase.SimpleLoad(LCMLicenseDemandClassBaseId, "count(base.*) as result", condition);

            return ConvertHelper.ParseInt(fr.Rows[0]["result"], 0);
        }

        /// <summary>
        /// Merges the settings of one or more software rows into one SoftwareInfo for a bulk view.
        /// The ids are object ids when isObjects is true, otherwise row Ids. No ids or no matching
        /// rows give an empty SoftwareInfo.
        /// </summary>
        public SoftwareInfo GetSoftwareInfo(Guid[] softwareObjIds, bool isObjects = true)
        {
            var softwareInfo = new SoftwareInfo();

            if (!softwareObjIds.Any())
            {
                return softwareInfo;
            }

            var table =
                FragmentRequestBase.SimpleLoad(
                    SPSDataEngineSchemaReader.ClassGetIDFromName("SPSSoftwareClassBase"),
                    @"ID, LicenseModel, LicenseProvider, GlobalSoftware, ToLicense AS Reported, LISAutoSync, Template, AutomaticApproval,
                   T(SPSCommonClassBase).OU as OU, T(SPSCommonClassBase).OU.IsTenant as IsTenant,
				   T(SPSCommonClassBase).CostCenter as CostCenter, T(SPSCommonClassBase).Location as Location",
                    DataLayerHelper.BuildInCondition(isObjects ? "[Expression-ObjectID]" : "[Id]", softwareObjIds));
            if (table.Rows.Count <= 0)
            {
                return softwareInfo;
            }

            var row = table.Rows[0];
            // The first row seeds every field. Id is set only when exactly one row matched, so a
            // multi-selection has Guid.Empty as Id. ConfirmationMode and IsTenant come from the
            // first row alone and are not merged below.
            var rowInfo = new SoftwareInfo
                             {
                                 Id = table.Rows.Count == 1 ? ConvertHelper.ParseGuid(row["ID"], Guid.Empty) : Guid.Empty,
                                 LicenseModel = ConvertHelper.ParseGuid(row["LicenseModel"], Guid.Empty),
                                 LicenseProvider = ConvertHelper.ParseGuid(row["LicenseProvider"], Guid.Empty),
                                 GlobalSoftware = ConvertHelper.ParseGuid(row["GlobalSoftware"], Guid.Empty),
                                 ReportingEnabled = ConvertHelper.ParseBool(row["Reported"], false),
                                 LisAutoSyncEnabled = ConvertHelper.ParseBool(row["LISAutoSync"], false),
                                 HasListTemplate = ConvertHelper.ParseGuid(row["Template"], Guid.Empty) != Guid.Empty,
                                 ConfirmationMode = (SoftwareApprovalType)ConvertHelper.ParseInt(row["AutomaticApproval"], 0),
                                 OU = ConvertHelper.ParseGuid(row["OU"], Guid.Empty),
                                 CostCenter = ConvertHelper.ParseGuid(row["CostCenter"], Guid.Empty),
                                 Location = ConvertHelper.ParseGuid(row["Location"], Guid.Empty),
                                 IsTenant = ConvertHelper.ParseBool(row["IsTenant"], false)
                             };

            softwareInfo = rowInfo;

            if (table.Rows.Count <= 1)
            {
                return softwareInfo;
            }

            // Each further row is merged in. LicenseModel, LicenseProvider, OU, CostCenter and
            // Location keep the first value only while every row agrees; models A, A, B give
            // Guid.Empty, and once Empty a field stays Empty. ReportingEnabled, LisAutoSyncEnabled
            // and HasListTemplate are ORed, so one row with reporting on sets ReportingEnabled for
            // the selection.
            for (int i = 1; i < table.Rows.Count; i++)
            {
                DataRow currentRow = table.Rows[i];

                softwareInfo.LicenseModel = ConvertHelper.ParseGuid(currentRow["LicenseModel"], Guid.Empty) == softwareInfo.LicenseModel ? softwareInfo.LicenseModel : Guid.Empty;
                softwareInfo.LicenseProvider = ConvertHelper.ParseGuid(currentRow["LicenseProvider"], Guid.Empty) == softwareInfo.LicenseProvider ? softwareInfo.LicenseProvider : Guid.Empty;
                // GlobalSoftware becomes Guid.Empty when any later row has none, and otherwise
                // keeps the first row's value even if later rows name a different global software.
                softwareInfo.GlobalSoftware = ConvertHelper.ParseGuid(currentRow["GlobalSoftware"], Guid.Empty) == Guid.Empty ? Guid.Empty : softwareInfo.GlobalSoftware;
                softwareInfo.ReportingEnabled = ConvertHelper.ParseBool(currentRow["Reported"], false) || softwareInfo.ReportingEnabled;
                softwareInfo.LisAutoSyncEnabled = ConvertHelper.ParseBool(currentRow["LISAutoSync"], false) || softwareInfo.LisAutoSyncEnabled;
                softwareInfo.HasListTemplate = ConvertHelper.ParseGuid(currentRow["Template"], Guid.Empty) != Guid.Empty || softwareInfo.HasListTemplate;
                softwareInfo.OU = ConvertHelper.ParseGuid(currentRow["OU"], Guid.Empty) == softwareInfo.OU ? softwareInfo.OU : Guid.Empty;
                softwareInfo.CostCenter = ConvertHelper.ParseGuid(currentRow["CostCenter"], Guid.Empty) == softwareInfo.CostCenter ? softwareInfo.CostCenter : Guid.Empty;
                softwareInfo.Location = ConvertHelper.ParseGuid(currentRow["Location"], Guid.Empty) == softwareInfo.Location ? softwareInfo.Location : Guid.Empty;
            }
            return softwareInfo;
        }

        /// <summary>
        /// These setters pass the selection straight to ISoftware; SetBaseline adds the current
        /// user's fragment id.
        /// </summary>
        public void SetApprovalMode(Guid[] softwareObjIds, SoftwareApprovalType confirmationMode, bool resetExistingManualDemands)
        {
            this.Service.SetApprovalMode(softwareObjIds, confirmationMode, resetExistingManualDemands);
        }

        public void SetBaseline(Guid[] softwareObjIds)
        {
            this.Service.SetBaseline(softwareObjIds, SpsIdentity.Current.UserFragmentID);
        }

        public void SetLicenseModel(Guid[] softwareObjIds, Guid licenseModelId, bool resetExistingDemands)
        {
            Service.SetLicenseModel(softwareObjIds, licenseModelId, resetExistingDemands);
        }

        public void SetLicenseProvider(Guid[] softwareObjIds, Guid licenseProviderId)
        {
            Service.SetLicenseProvider(softwareObjIds, licenseProviderId);
        }

        /// <summary>
        /// Reporting is set for all given objects first. Auto-sync is then set only if at least one
        /// of them has a LIS template, because the merged HasListTemplate is an OR over the
        /// selection; when set, it goes to every object in the array, including ones without a
        /// template.
        /// </summary>
        public void SetReportingMode(Guid[] softwareObjIds, bool enableReporting, bool lisAutoSync)
        {
            this.Service.SetReportingMode(softwareObjIds, enableReporting);
            var softwareInfo = this.GetSoftwareInfo(softwareObjIds);
            if (softwareInfo.HasListTemplate)
            {
                this.Service.SetLisAutoSync(softwareObjIds, lisAutoSync);
            }
        }

        public void UnassignFingerprints(Guid softwareObjId, AssignFingerprintsInfo assignFingerprintsInfo)
        {
            this.Service.UnassignFingerprints(softwareObjId, assignFingerprintsInfo);
        }

        /// <summary>
        /// Applies or detaches LIS templates for each selected software object in turn. For each
        /// object: an optional reset or disconnect of an existing template link, then either
        /// marking it ignored, or computing changes from the chosen action and applying them with
        /// the requested auto-sync setting.
        /// </summary>
        public void ApplyTemplateToSoftware(ApplySoftwareTemplateParameters parameters)
        {
            var changes = new SoftwareChanges();
            foreach (var softwareObjId in parameters.SoftwareObjIds)
            {
                // When the objects were tied to another template, an empty TemplateId clears the
                // Template column, sets LISState to Unused and skips the action for this object.
                // Otherwise the object is disconnected from the given template before the action
                // runs.
                if (parameters.IsOthersSoftwareReleated)
                {
                    if (parameters.TemplateId == Guid.Empty)
                    {
                        var uqc = new UpdateQueryCommand(SPSSoftwareClassBaseId, "Template",
                            "NULL as Template", string.Format("[Expression-ObjectID] = '{0}'", softwareObjId));
                        DataLayerHelper.ExecuteCommand(uqc);

                        uqc = new UpdateQueryCommand(SPSSoftwareClassBaseId, "LISState",
                            string.Format("{0} as LISState", (int)LisState.Unused), string.Format("[Expression-ObjectID] = '{0}'", softwareObjId));
                        DataLayerHelper.ExecuteCommand(uqc);
                        continue;
                    }
                    else
                    {
                        Service.DisconnectSoftwareFromLISTemplate(parameters.TemplateId, softwareObjId, parameters.IsCustom);
                    }
                }

                // Ignore only sets the LIS state and skips applying changes and auto-sync for this
                // object.
                if (parameters.Action == Valnonex.Contracts.LicenseManagement.DataContracts.ApplySoftwareTemplateAction.Ignore)
                {
                    Service.SetLisState(new[] { softwareObjId }, LisState.Ignored);
                    continue;
                }

                // ResetToTemplate takes every difference from the object's current template;
                // MergeWithTemplate builds changes from the caller's selected attribute changes
                // for this object. The changes variable is declared before the loop and keeps its
                // value between iterations.
                switch (parameters.Action)
                {
                    case Valnonex.Contracts.LicenseManagement.DataContracts.ApplySoftwareTemplateAction.ResetToTemplate:
                        changes = GetSoftwareChanges(softwareObjId);
                        break;
                    case Valnonex.Contracts.LicenseManagement.DataContracts.ApplySoftwareTemplateAction.MergeWithTemplate:
                        changes = ConvertAttributeChange2SoftwareChanges(softwareObjId, parameters.AttributeChanges);
                        break;
                }
                // Changes are applied before auto-sync is set, one object at a time.
                Service.ApplyTemplateToSoftware(changes);
                Service.SetLisAutoSync(new[] { softwareObjId }, parameters.LisAutoSync);
            }
        }

        /// <summary>
        /// Returns one template id per input object in the same order, with Guid.Empty where the
        /// software has no template; each id costs one object read.
        /// </summary>
        public Guid[] GetSoftwareTemplates(Guid[] softwareObjIds)
        {
            var templates = new List<Guid>();
            foreach (var objectId in softwareObjIds)
            {
                templates.Add(ConvertHelper.ParseGuid(ObjectReader.GetValue(SPSSoftwareTypeId, objectId,
                                       "RelatedSPSSoftwareClassBase.Template"), Guid.Empty));
            }
            return templates.ToArray();
        }

        /// <summary>
        /// Returns all differences between a software object and its current template, or null when
        /// the object has no template. SoftwareObjectId is filled in here only when the service
        /// reports changes.
        /// </summary>
        public SoftwareChanges GetSoftwareChanges(Guid softwareObjId)
        {
            SoftwareChanges changes = null;
            var softwareInfo = ObjectReader.GetValues(SPSDataEngineSchemaReader.TypeGetIDFromName("SPSSoftwareType"), softwareObjId,
                "RelatedSPSSoftwareClassBase.Template.[Expression-ObjectID] as TeplateID, RelatedSPSSoftwareClassBase.LisState as LisState, RelatedSPSSoftwareClassBase.Template.Obsolete as TemplateObsolete");
            var templateObjId = ConvertHelper.ParseGuid(softwareInfo["TeplateID"], Guid.Empty);
            if (templateObjId != Guid.Empty)
            {
                changes = Service.GetAllDifferencesFromTemplate(softwareObjId, templateObjId);

                if (changes != null && changes.HasChanges)
                {
                    changes.SoftwareObjectId = softwareObjId;
                }
            }
            return changes;
        }

        /// <summary>
        /// Builds one comparison per object against the same templateId, in input order.
        /// </summary>
        public SoftwareTemplateChanges[] GetSoftwareTemplateChanges(Guid[] softwareObjIds, Guid templateId)
        {
            var tmplChanges = new List<SoftwareTemplateChanges>();
            foreach (var objId in softwareObjIds)
            {
                tmplChanges.Add(GetSoftwareTemplateChanges(objId, templateId));
            }
            return tmplChanges.ToArray();
        }

        /// <summary>
        /// Compares one software object with a LIS template and describes each difference as an
        /// AttributeChange. The template is templateId when given, otherwise the object's own
        /// template. An obsolete current template returns only the basic fields and its TemplateId.
        /// When neither id is known, no comparison runs and AttributeChanges stays empty.
        /// </summary>
        public SoftwareTemplateChanges GetSoftwareTemplateChanges(Guid softwareObjId, Guid templateId)
        {
            var templateChanges = new Valnonex.Contracts.LicenseManagement.DataContracts.SoftwareTemplateChanges();
            templateChanges.AttributeChanges = new AttributeChange[] { };
            // Each comparable value is loaded under its key plus DisplayString (PID, Version,
            // ProductFamily, Name, ProductGroup, LicenseModel, Manufacturer), and the template
            // query uses the same names with a Template prefix; the attribute loop below depends
            // on that naming.
            var tableOriginal = new FragmentRequestBase("SPSSoftwareClassBase", ColumnSelectOption.None,
                @"
                    ID, 
					Template as TemplateID,
					Template.[Expression-ObjectID] AS TemplateObjID,
					Template.Obsolete as TemplateObsolete,
					PID as PIDDisplayString, 
					Version as VersionDisplayString, 
					ProductFamily as ProductFamilyDisplayString, 
					Name as NameDisplayString, 
                    ProductGroup.DisplayString as ProductGroupDisplayString,
                    LicenseModel[" + LicenseModelDisplayString + @"] AS LicenseModelDisplayString,
                    Manufacturer[" + ManufacturerDisplayString + @"] AS ManufacturerDisplayString, 
					" + RelationChangesExtention.SoftwareDisplayString + @" AS SoftwareDisplayString,
					LISAutoSync AS AutoSync, 
					LisState as LisState,
					ToLicense AS Reported,
					T(SPSCommonClassBase).OU as TenantId");
            tableOriginal.Where = string.Format("[Expression-ObjectID] = '{0}'", softwareObjId);
            tableOriginal.SuppressSecurityColumns = true;
            tableOriginal.SuppressTypeIDHelperColumn = true;
            tableOriginal.Load();

            // Rows[0] expects the object to exist; an unknown object id leaves the table empty and
            // the indexer throws IndexOutOfRangeException.
            var rowOriginal = tableOriginal.DataSet.Tables[tableOriginal.ClassName].Rows[0];
            templateChanges.SoftwareObjId = softwareObjId;
            templateChanges.IsLisAutoSync = ConvertHelper.ParseBool(rowOriginal["AutoSync"], false);
            templateChanges.CompanyCode = ConvertHelper.ParseGuid(rowOriginal["TenantId"]);
            templateChanges.SoftwareDisplayString = ConvertHelper.ParseString(rowOriginal["SoftwareDisplayString"]);
            templateChanges.LisState = (LisState)ConvertHelper.ParseInt(rowOriginal["LisState"], (int)LisState.Unused);
            templateChanges.IsTemplateObsolete = ConvertHelper.ParseBool(rowOriginal["TemplateObsolete"], false);
            templateChanges.Reported = ConvertHelper.ParseBool(rowOriginal["Reported"], false);
            // For an obsolete template the method stops here, and TemplateId comes from the stored
            // Template column rather than the templateId argument.
            if (templateChanges.IsTemplateObsolete)
            {
                templateChanges.TemplateId = ConvertHelper.ParseGuid(rowOriginal["TemplateID"], Guid.Empty);
                return templateChanges;
            }

            var templateObjId = ConvertHelper.ParseGuid(rowOriginal["TemplateObjID"], Guid.Empty);

            // At least one template id is needed to compare.
            if (templateObjId != Guid.Empty
                || templateId != Guid.Empty)
            {
                // When the software has no template yet and one is proposed, the service checks
                // whether that template already belongs to relevant software of the same tenant;
                // if so, the result returns with IsRelated2Relevant set, empty AttributeChanges
                // and no TemplateId.
                if (templateObjId == Guid.Empty)
                {
                    templateChanges.IsRelated2Relevant = Service.IsTemplateRelatedToRelevantSoftware(templateId, templateChanges.CompanyCode);
                    if (templateChanges.IsRelated2Relevant)
                    {
                        return templateChanges;
                    }
                }

                var tableTemplate = new FragmentRequestBase("LISSoftwareProductClassBase", ColumnSelectOption.None,
@"ID, 
									[Expression-ObjectID] as TemplateObjID,
									PID as TemplatePIDDisplayString, 
									Version as TemplateVersionDisplayString, 
									ProductFamily as TemplateProductFamilyDisplayString, 
									Name as TemplateNameDisplayString, 
									ProductGroup.DisplayString as TemplateProductGroupDisplayString,
									LicenseModel[" + LicenseModelDisplayString + @"] AS TemplateLicenseModelDisplayString,
									Publisher[" + ManufacturerDisplayString + @"] AS TemplateManufacturerDisplayString");
                // An explicit templateId selects by row ID and takes precedence over the object's
                // current template, which is selected by object id.
                tableTemplate.Where = templateId != Guid.Empty
                                          ? string.Format("[ID] = '{0}'", templateId)
                                          : string.Format("[Expression-ObjectID] = '{0}'", templateObjId);
                tableTemplate.SuppressSecurityColumns = true;
                tableTemplate.SuppressTypeIDHelperColumn = true;
                tableTemplate.Load();

                var rowTemplate = tableTemplate.DataSet.Tables[tableTemplate.ClassName].Rows[0];
                // Whichever way the template was found, its object id is read back from the row,
                // because GetAllDifferencesFromTemplate takes object ids.
                templateObjId = ConvertHelper.ParseGuid(rowTemplate["TemplateObjID"], Guid.Empty);

                var softwareChanges = Service.GetAllDifferencesFromTemplate(softwareObjId, templateObjId);
                templateChanges.HasChanges = softwareChanges.HasChanges;
                var attributeChanges = new List<AttributeChange>();
                // Plain attribute differences become AttributeChanges carrying both display texts;
                // an attribute key with no matching DisplayString column on either row makes the
                // DataRow indexer throw ArgumentException.
                foreach (var attribute in softwareChanges.Attributes)
                {
                    var displayString = rowOriginal[attribute.Key + "DisplayString"].ToString();
                    var templateDisplayString = rowTemplate["Template" + attribute.Key + "DisplayString"].ToString();
                    attributeChanges.Add(
                        new AttributeChange()
                        {
                            Name = attribute.Key,
                            DisplayString = displayString,
                            TemplateDisplayString = templateDisplayString,
                            TemplateValue = attribute.Value,
                            Status = RelationStatus.Removed
                        });
                }

                // Downgrade and suite relation differences are converted by an extension method,
                // with the relation name stored as the change Name so
                // ConvertAttributeChange2RelationChanges can split them again.
                attributeChanges.AddRange(softwareChanges.DowngradeFrom.ConvertToAttributeChange("DowngradeFrom"));
                attributeChanges.AddRange(softwareChanges.DowngradeTo.ConvertToAttributeChange("DowngradeTo"));
                attributeChanges.AddRange(softwareChanges.IncludedIntoSuite.ConvertToAttributeChange("IncludedIntoSuite"));
                attributeChanges.AddRange(softwareChanges.SuiteIncludes.ConvertToAttributeChange("SuiteIncludes"));

                // Only the executable list is read from the insert map. Each entry becomes a
                // change named Application Executable that keeps its fragment id and class name,
                // which ConvertAttributeChange2SoftwareChanges later groups by class.
                if (softwareChanges.MultiFragmentChangesForInsert.Count > 0)
                {
                    var multiFragmentChanges = softwareChanges.MultiFragmentChangesForInsert["LISSoftwareProductClassExecutable"];

                    foreach (var addedChange in multiFragmentChanges)
                    {
                        attributeChanges.Add(
                            new AttributeChange()
                            {
                                Name = "Application Executable",
                                TemplateDisplayString = addedChange.Value["Executable"].ToString(),
                                TemplateValue = addedChange.Value["Executable"],
                                Status = RelationStatus.Removed,
                                MultiFragmentId = addedChange.Key,
                                MultiFragmentClassName = "LISSoftwareProductClassExecutable"
                            });
                    }
                }
                templateChanges.AttributeChanges = attributeChanges.ToArray();
            }
            // Without an explicit templateId, the reported TemplateId is the row ID of the
            // object's current template, or Guid.Empty when it has none.
            if (templateId == Guid.Empty)
            {
                templateId = ConvertHelper.ParseGuid(rowOriginal["TemplateID"], Guid.Empty);
            }
            templateChanges.TemplateId = templateId;
            return templateChanges;
        }

        /// <summary>
        /// Reports LIS update progress: the running job's progress when there is one, otherwise the
        /// last finished result, otherwise an empty status dated DateTime.MinValue.
        /// </summary>
        public LisDataUpdateStatus GetLISDataUpdateStatus()
        {
            var lisUpdateWorker = ContainerFactory.Resolver.Get<ILisUpdateWorker>();

            var result = lisUpdateWorker.GetProgress() ?? lisUpdateWorker.GetLastResult();

            if (result != null)
            {
                var stepStatuses = GetLisDataUpdateStepStatuses(result.Steps);
                return new LisDataUpdateStatus
                {
                    LastUpdateDate = result.FinishDate,
                    StepStatuses = stepStatuses.ToArray()
                };
            }
            return new LisDataUpdateStatus
            {
                LastUpdateDate = DateTime.MinValue,
                StepStatuses = new LisDataUpdateStepStatus[] { }
            };
        }

        /// <summary>
        /// Loads a software upgrade hierarchy with query text built by
        /// SoftwareUpgradeHierarchyHelper, direction chosen by fromOuterToInner, and converts the
        /// first result table into UI items.
        /// </summary>
        public List<Valnonex.Contracts.LicenseManagement.DataContracts.SoftwareUpgradeHierarchyItem> GetUpgradeHierarchy(Guid softwareId, bool fromOuterToInner)
        {
            var result = new DataSet();

            DirectDbCommand.FillDataSet(
                cmd =>
                    {
                        // The command timeout, in seconds, is read from configuration with a
                        // default of 300; IsPremiumDataInstalled uses the same key.
                        cmd.CommandTimeout = talnerex.SPS.Config.Provider.Settings.GetInt(
                            "talnerex.LicenseManager.Calculation-databaseCommandTimeout",
                            300);
                        cmd.CommandType = CommandType.Text;
                        cmd.CommandText = SoftwareUpgradeHierarchyHelper.GetQueryForHierarchyFromInner(
                            softwareId, fromOuterToInner);
                    },
                result);
            return SoftwareUpgradeHierarchyHelper.CastToUIStructure(result.Tables[0].Rows);
        }

        /// <summary>
        /// Removes LIS premium content inside one transaction scope, then removes inventory demands
        /// that became invalid. Statement order matters: applications are updated before their
        /// classification link is cleared, and match entries are deleted only after no application
        /// points at them.
        /// </summary>
        public void DeleteLISPremiumData()
        {
            Log.Info("Removing LIS Premium. Start...");

            using (var transactionScope = new SPSTransactionScope())
            {
                Log.Info("Removing LIS Premium. Fingerprint classifications...");
                // Applications classified by a match entry with StandardSLA 0 get state 130 and
                // reason 306. This runs first because it finds them through ClassifiedUsing, which
                // the next statement clears.
                var command = new DirectDbCommand(
                    string.Format(
                        @"
					UPDATE apps SET
						[State] = {0}, [Reason]={1} 
					FROM SPSApplicationClassState apps
					INNER JOIN SPSApplicationClassBase app ON app.[Expression-ObjectID] = apps.[Expression-ObjectID]
					INNER JOIN LISApplicationMatchEntryClassBase me ON app.ClassifiedUsing = me.ID
					WHERE StandardSLA=0",
                        130,
                        306));
                command.Execute();

                // Clears the classification and reporting links of the same applications, so the
                // match entries can be deleted without leaving references to them.
                var applicationFingerprintsCommand = new DirectDbCommand(
                    @"
					UPDATE app 
						SET ClassifiedUsing=NULL, ReportAs=NULL
					FROM SPSApplicationClassBase app
					INNER JOIN LISApplicationMatchEntryClassBase me ON app.ClassifiedUsing = me.ID
					WHERE StandardSLA=0");
                applicationFingerprintsCommand.Execute();

                Log.Info("Removing LIS Premium. Match Template for Application data...");

                var premiumAppMatchEntryClassBaseCommand = new DirectDbCommand("DELETE LISApplicationMatchEntryClassBase WHERE StandardSLA=0");

                premiumAppMatchEntryClassBaseCommand.Execute();

                // Type rows whose id no longer appears as an object id in the class base table are
                // removed, covering the entries just deleted; the catalog item statements repeat
                // this pair.
                var premiumAppMatchEntryTypeCommand = new DirectDbCommand(@"
					DELETE LISApplicationMatchEntryType
					WHERE ID NOT IN (SELECT [Expression-ObjectID] FROM LISApplicationMatchEntryClassBase)");
                premiumAppMatchEntryTypeCommand.Execute();

                Log.Info("Removing LIS Premium. LIS Catalog Items data...");

                var premiumCatalogItemClassBaseCommand = new DirectDbCommand(@"DELETE LISLicenseCatalogItemClassBase WHERE StandardSLA=0");
                premiumCatalogItemClassBaseCommand.Execute();

                var premiumCatalogItemTypeCommand = new DirectDbCommand(@"
					DELETE LISLicenseCatalogItemType
						WHERE ID NOT IN (SELECT [Expression-ObjectID] FROM LISLicenseCatalogItemClassBase)");

                premiumCatalogItemTypeCommand.Execute();

                Log.Info("Removing LIS Premium. Empty attributes in LIS Templates...");

                // Premium attributes are cleared on every template that has any of them set,
                // whatever its StandardSLA. Afterwards IsPremiumDataInstalled returns false, since
                // it checks UNSPSC_ID and ECCN.
                var resetPremiumAttributesInLisTemplateCmd = new DirectDbCommand(@"
					UPDATE LISSoftwareProductClassBase
						SET ReleaseDate=NULL, EndOfSupport=NULL, Discontinued=0, ECLASS_ID=NULL, ECLASS_Text=NULL, 
						UNSPSC_ID=NULL, UNSPSC_Text=NULL, ECCN=NULL, LicenseLibrary=NULL
					WHERE ReleaseDate IS NOT NULL OR EndOfSupport IS NOT NULL OR Discontinued=1 OR ECLASS_ID IS NOT NULL OR ECLASS_Text IS NOT NULL OR 
					UNSPSC_ID IS NOT NULL OR UNSPSC_Text IS NOT NULL OR ECCN IS NOT NULL OR LicenseLibrary IS NOT NULL");

                resetPremiumAttributesInLisTemplateCmd.Execute();
                // Complete is called only after every statement ran without throwing.
                transactionScope.Complete();
            }

            // Invalid inventory demands are removed after the transaction block has ended, so this
            // step runs outside that scope.
            var inventoryDemandsWorker = ServiceProviderManager.GetService<IInventoryDemandsWorker>();

            inventoryDemandsWorker.RemoveInvalidInventoryDemands();

            Log.Info("Removing LIS Premium. Finished");
        }

        /// <summary>
        /// Maps process steps to status entries in order. States are shown up to and including the
        /// first step that is scheduled or in progress, and every later step gets a null State.
        /// Example: finished, in progress, scheduled gives finished, in progress, null.
        /// </summary>
        private List<LisDataUpdateStepStatus> GetLisDataUpdateStepStatuses(ProcessStepCollection stepCollection)
        {
            var result = new List<LisDataUpdateStepStatus>();
            var isCurrentStepInitialized = false;
            foreach (var step in stepCollection)
            {
                var measure = GetLisDataUpdateStepMeasure(step);

                var stepStatus = new LisDataUpdateStepStatus
                {
                    Name = step.Name,
                    State = isCurrentStepInitialized ? (ProcessStepState?)null : step.State,
                    Measure = measure
                };
                result.Add(stepStatus);
                if (!isCurrentStepInitialized
                    && (step.IsScheduled
                        || step.IsInProgress))
                {
                    isCurrentStepInitialized = true;
                }
            }
            return result;
        }

        /// <summary>
        /// A failed step shows its error message, otherwise its current operation text, otherwise
        /// null.
        /// </summary>
        private string GetLisDataUpdateStepMeasure(ProcessStep step)
        {
            if (step.IsFailed)
            {
                return step.Error.Message;
            }

            if (!string.IsNullOrEmpty(step.CurrentOperation))
            {
                return step.CurrentOperation;
            }

            return null;
        }

        /// <summary>
        /// Rebuilds a SoftwareChanges object for one software from the AttributeChange list
        /// returned by the client. Plain attributes, those with neither a relation id nor a
        /// multi-fragment id, become name and template-value pairs; relation changes are split by
        /// relation name into the four relation sets.
        /// </summary>
        private SoftwareChanges ConvertAttributeChange2SoftwareChanges(Guid softwareObjId, AttributeChange[] changes)
        {
            var result = new SoftwareChanges();

            result.SoftwareObjectId = softwareObjId;

            // Attributes and relations are filtered to this software object; the multi-fragment
            // part below reads the full changes array.
            var softwareChanges = changes.Where(item => item.SoftwareObjId == softwareObjId);

            var attributesToRemove = softwareChanges.Where(item => item.RelationId == Guid.Empty && item.MultiFragmentId == Guid.Empty);
            result.Attributes = attributesToRemove.Aggregate(
                new NameValueCollection(),
                (seed, current) =>
                {
                    seed.Add(current.Name, current.TemplateValue);
                    return seed;
                });

            var relationChanges = softwareChanges.Where(item => item.RelationId != Guid.Empty);

            result.DowngradeFrom = ConvertAttributeChange2RelationChanges(relationChanges.ToArray(), "DowngradeFrom");
            result.DowngradeTo = ConvertAttributeChange2RelationChanges(relationChanges.ToArray(), "DowngradeTo");
            result.SuiteIncludes = ConvertAttributeChange2RelationChanges(relationChanges.ToArray(), "SuiteIncludes");
            result.IncludedIntoSuite = ConvertAttributeChange2RelationChanges(relationChanges.ToArray(), "IncludedIntoSuite");

            var softwareInfo = ObjectReader.GetValues(SPSDataEngineSchemaReader.TypeGetIDFromName("SPSSoftwareType"), softwareObjId,
                "RelatedSPSSoftwareClassBase.Template.[Expression-ObjectID] as TeplateID");
            var templateObjId = ConvertHelper.ParseGuid(softwareInfo["TeplateID"], Guid.Empty);
            // Multi-fragment changes are prepared only when the software has a template. They are
            // grouped by fragment class name, and the service turns the selected fragment ids of
            // each class into insert data.
            if (templateObjId != Guid.Empty)
            {
                var multiFragment = changes.Where(item => item.MultiFragmentId != Guid.Empty);
                var multiFragmentChangesList = multiFragment.GroupBy(fragments => fragments.MultiFragmentClassName);

                foreach (var multiFragment4InsertList in multiFragmentChangesList)
                {
                    var multiFragmentIds = multiFragment.Where(f => f.MultiFragmentClassName.Equals(multiFragment4InsertList.Key)).Select(
                        c => c.MultiFragmentId).ToArray();
                    result.MultiFragmentChangesForInsert = Service.PrepareDifferenesFromTemplateForMultiFragments(multiFragment4InsertList.Key, multiFragmentIds);
                }
            }
            return result;
        }

        /// <summary>
        /// Collects the relation ids and statuses of changes with the given Name into one
        /// RelationChanges; no match gives an empty one.
        /// </summary>
        private RelationChanges ConvertAttributeChange2RelationChanges(AttributeChange[] softwareChanges, string relationName)
        {
            var relationChanges = softwareChanges.Where(item => item.Name == relationName);
            var removedObjs = relationChanges.Aggregate(
                new RelationChanges(),
                (seed, relationChange) =>
                {
                    seed.AddChange(relationChange.RelationId, relationChange.Status);
                    return seed;
                });
            return removedObjs;
        }

        /// <summary>
        /// Counts downgrade relation rows where the licensesvalidfor or licensesvalidfrom end is a
        /// non-obsolete template.
        /// </summary>
        private int GetSoftwareDowngradesCount()
        {
            var downgradesCount =
                DataLayerHelper.GetValue(
                    "[SchemaRelation-LISSoftwareProductClassBase2LISSoftwareProductClassBase0] dg",
                    "Count(dg.ID) as result",
                    "EXISTS (SELECT '' FROM LISSoftwareProductClassBase lis WHERE (dg.[licensesvalidfor] = lis.id or dg.[licensesvalidfrom] = lis.id) AND isnull(lis.obsolete,0)=0)");
            return ConvertHelper.ParseInt(downgradesCount, 0);
        }

        /// <summary>
        /// Counts suite relation rows where the IncludedIntoSuite or SuiteSoftware end is a
        /// non-obsolete template.
        /// </summary>
        private int GetSoftwareSuitesCount()
        {
            var suitesCount =
                DataLayerHelper.GetValue(
                    "[SchemaRelation-LISSoftwareProductClassBase2LISSoftwareProductClassBase] suite",
                    "Count(suite.ID) as result",
                    "EXISTS (SELECT '' FROM LISSoftwareProductClassBase lis WHERE (suite.[IncludedIntoSuite] = lis.id or suite.[SuiteSoftware] = lis.id) AND isnull(lis.obsolete,0)=0)");
            return ConvertHelper.ParseInt(suitesCount, 0);
        }

        /// <summary>
        /// True when at least one template has UNSPSC_ID or ECCN set. The query returns a row only
        /// in that case, so the row count of the first table answers the question.
        /// </summary>
        private bool IsPremiumDataInstalled()
        {
            var dataSet = new DataSet();
            DirectDbCommand.FillDataSet(
                sqlCommand =>
                    {
                        sqlCommand.CommandTimeout = talnerex.SPS.Config.Provider.Settings.GetInt(
                            "talnerex.LicenseManager.Calculation-databaseCommandTimeout",
                            300);
                        sqlCommand.CommandType = CommandType.Text;
                        sqlCommand.CommandText = @"SELECT '' 
WHERE EXISTS(SELECT * FROM LISSoftwareProductClassBase WHERE UNSPSC_ID IS NOT NULL OR ECCN IS NOT NULL)";
                    },
                dataSet);

            return dataSet.Tables[0].Rows.Count > 0;
        }
    }
}
