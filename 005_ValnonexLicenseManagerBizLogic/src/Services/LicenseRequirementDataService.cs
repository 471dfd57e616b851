/*
 * Handles license demand records: confirming, registering, setting the license model or software,
 * ignoring or re-including demands, deleting them, and reporting summary data. Changes go to an
 * ILicenseDemand service that is resolved on first use and cached in a field. Most of these
 * wrappers turn ArgumentException into PandoraException with the same message. Reads go straight
 * to the data layer, through fragment requests on LCMLicenseDemandClassBase or raw SQL. When a
 * read returns several rows, they are folded into one info object: a field keeps its value only if
 * every row agrees, otherwise it gets a placeholder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valnonex.Common;
using talnerex.LicenseManager.BizLogic.Common.DataContracts;
using talnerex.LicenseManager.BizLogic.Common.ServiceContracts;
using Valnonex.LicenseManager.BizLogic.Helpers;
using talnerex.LicenseManager.BizLogic.Components;
using talnerex.SPS.DataLayer;
using Valnonex.Contracts.LicenseManagement.DataContracts;
using Valnonex.Contracts.LicenseManagement.ServiceContracts;
using talnerex.LicenseManager.BizLogic.Processing.State;

namespace Valnonex.LicenseManager.BizLogic.Services
{
    public class LicenseRequirementDataService : ILicenseRequirementDataService
    {
        /// <summary>
        /// Maps the action onto an approve, deny or reset call and passes the comment through; any
        /// other action value matches no case and does nothing.
        /// </summary>
        public void ConfirmDemands(Guid[] objectIDs, LicenseRequirementConfirmationAction action, string comment)
        {
            try
            {
                switch(action)
                {
                    case LicenseRequirementConfirmationAction.Accept:
                        Service.ApproveDemands(objectIDs, comment);
                        break;
                    case LicenseRequirementConfirmationAction.Reject:
                        Service.DenyDemands(objectIDs, comment);
                        break;
                    case LicenseRequirementConfirmationAction.Reset:
                        Service.ResetDemands(objectIDs, comment);
                        break;
                }
            }
            catch(ArgumentException ex)
            {
                // Only ArgumentException is translated, and only its message is carried over;
                // other exceptions from the service propagate unchanged.
                throw new PandoraException(ex.Message);
            }
        }

        public void RegisterDemands(RegisterDemandsInfo demands)
        {
            // The software fragment IDs are converted to object IDs and written back onto the same
            // info object before either branch runs, so both manual and anonymous registration see
            // them.
            demands.SoftwareIdsArray = DataLayerHelper.GetObjectIdsForFragmentIds("SPSSoftwareClassBase", demands.SoftwareIDs.ToArray());

            // Register manual license demand
            if(demands.TargetIDs.Count > 0)
            {
                // Targets are first resolved as users; the demand-entity lookup is tried only when
                // that yields no IDs at all.
                var entityIdsForDemands = DataLayerHelper.GetEntityIdsForDemands("SPSUserClassBase", "ID", demands.TargetIDs.ToArray());
                if(entityIdsForDemands.Length > 0)
                { 
                    // When the user lookup finds at least one match, the target list holds only
                    // those results.
                    demands.TargetIDs = entityIdsForDemands.ToList(); 
                }
                else
                { 
                    entityIdsForDemands = DataLayerHelper.GetEntityIdsForDemands("LCMDemandEntityClassBase", "ID", demands.TargetIDs.ToArray());
                    // The list is replaced by this second lookup's result even when it is empty.
                    demands.TargetIDs = entityIdsForDemands.ToList();
                }

                // A non-empty target list means manual registration against the resolved entities;
                // an empty one falls to the anonymous registration below.
                Service.RegisterManualDemands(demands);
            }

            // Register anonymous demand
            else
                Service.RegisterAnonymousDemand(demands);
        }

        public void SetLicenseModel(Guid[] demandObjIds, Guid licenseModelId)
        {
            Service.SetLicenseModel(demandObjIds, licenseModelId);
        }

        public LicenseRequirementInfo GetLicenseRequirementInfo(Guid[] demandObjIds)
        {
            // Loads the model, software, qualification and owning company of every requested
            // demand in a single query.
            var res = FragmentRequestBase.SimpleLoad(
                SPSDataEngineSchemaReader.ClassGetIDFromName("LCMLicenseDemandClassBase"),
                "ID, LicenseModel, Software, Qualification, Software.T(SPSCommonClassBase).OU AS CompanyCode",
                DataLayerHelper.BuildInCondition("[Expression-ObjectID]", demandObjIds));

            var row = res.Rows[0];
            // Id is filled only when exactly one demand matched, because a merged result for
            // several demands has no single identity. A missing company falls back to the global
            // org unit.
            var info = new LicenseRequirementInfo
                {
                    Id = res.Rows.Count == 1 ? ConvertHelper.ParseGuid(row["ID"], Guid.Empty) : Guid.Empty,
                    LicenseModel = ConvertHelper.ParseGuid(row["LicenseModel"], Guid.Empty),
                    Software = ConvertHelper.ParseGuid(row["Software"], Guid.Empty),
                    Qualification = ConvertHelper.ParseInt(row["Qualification"]),
                    CompanyCode = ConvertHelper.ParseGuid(row["CompanyCode"], DataLayerHelper.GlobalOrgUnitID)
                };

            if(res.Rows.Count > 1)
            {
                // Merge rule: a field keeps its value while each later row agrees, and the first
                // mismatch resets it to a placeholder. The placeholders are Guid.Empty for the
                // GUIDs, -1 for Qualification and the global org unit for CompanyCode. Example:
                // LicenseModel values A, A, B give A after row 2 and Guid.Empty after row 3. Once
                // reset, the field stays at the placeholder, since a later row either equals the
                // placeholder or differs from it.
                for(int i = 1; i < res.Rows.Count; i++)
                {
                    var currentRow = res.Rows[i];
                    info.LicenseModel = ConvertHelper.ParseGuid(currentRow["LicenseModel"], Guid.Empty) == info.LicenseModel ? info.LicenseModel : Guid.Empty;
                    info.Software = ConvertHelper.ParseGuid(currentRow["Software"], Guid.Empty) == info.Software ? info.Software : Guid.Empty;
                    info.Qualification = ConvertHelper.ParseInt(currentRow["Qualification"]) == info.Qualification ? info.Qualification : -1;
                    info.CompanyCode = ConvertHelper.ParseGuid(currentRow["CompanyCode"], DataLayerHelper.GlobalOrgUnitID) == info.CompanyCode ? info.CompanyCode : DataLayerHelper.GlobalOrgUnitID;
                }
            }

            return info;
        }

        public void SetSoftwareProduct(Guid[] objectIDs, Guid softwareProductID, Guid licenseModelID)
        {
            try
            {
                // Sets software and license model on all given demands in one call; argument
                // errors are translated as in ConfirmDemands.
                Service.SetSoftware(objectIDs, softwareProductID, licenseModelID);
            }
            catch(ArgumentException ex)
            {
                throw new PandoraException(ex.Message);
            }
        }

        public IgnoreDemandsInfo GetIgnoreDemandInfo(Guid[] objectIDs)
        {
            // The filter returns only demands flagged Ignored, so non-ignored IDs in the input
            // produce no row.
            var res = FragmentRequestBase.SimpleLoad(
                SPSDataEngineSchemaReader.ClassGetIDFromName("LCMLicenseDemandClassBase"),
                "IgnoreReason as Reason, BaseDemand as BaseDemandID",
                string.Format("Ignored = 1 AND {0}", DataLayerHelper.BuildInCondition("[Expression-ObjectID]", objectIDs)));

            // Fewer rows than requested IDs means some demand is not ignored, so an empty info
            // object is returned instead of a merged one.
            if(objectIDs.Length > res.Rows.Count)
                return new IgnoreDemandsInfo();

            var row = res.Rows[0];
            var info = new IgnoreDemandsInfo
                {
                    BaseDemandID = ConvertHelper.ParseGuid(row["BaseDemandID"], Guid.Empty),
                    Reason = res.DataSet.Tables[0].Rows[0]["Reason"] as string
                };

            if(res.Rows.Count > 1)
            {
                // The loop starts at the first row, which always matches itself. A differing
                // BaseDemandID becomes Guid.Empty and a differing Reason becomes an empty string.
                foreach(DataRow currentRow in res.Rows)
                {
                    info.BaseDemandID = ConvertHelper.ParseGuid(currentRow["BaseDemandID"], Guid.Empty) == info.BaseDemandID ? info.BaseDemandID : Guid.Empty;
                    info.Reason = currentRow["Reason"] as string == info.Reason ? info.Reason : string.Empty;
                }
            }

            return info;
        }

        public void ConsolidateLicenseRequirement(LicenseRequirementConsolidationInfo info)
        {
            try
            {
                // Ignore records a base demand and reason. EnforceCalculation and
                // ExceptFromCalculation both reset ignored demands and differ only in the flag
                // passed: false and true respectively. Any other action does nothing.
                if(info.Action == LicenseRequirementConsolidationAction.Ignore)
                {
                    var ignoreDemands = new IgnoreDemandsInfo();
                    ignoreDemands.BaseDemandID = info.BaseID;
                    ignoreDemands.Reason = info.Reason;
                    Service.IgnoreDemands(info.ObjectIDs, ignoreDemands);
                }
                else if(info.Action == LicenseRequirementConsolidationAction.EnforceCalculation)
                {
                    Service.ResetIgnoredDemands(info.ObjectIDs, false, info.Reason);
                }
                else if(info.Action == LicenseRequirementConsolidationAction.ExceptFromCalculation)
                {
                    Service.ResetIgnoredDemands(info.ObjectIDs, true, info.Reason);
                }
            }
            catch(ArgumentException ex)
            {
                throw new PandoraException(ex.Message);
            }
        }

        public LicenseRequirementPreviewChartInfo GetLRPreviewChartInfo(Guid licenseRequirementObjectId)
        {
            var helper = new LicenseAnalizerHelper();
            // The fill call must run before the properties below are read, since the chart data is
            // copied from the helper afterwards.
            helper.FillLicenseRequirementPreviewUsageRights(licenseRequirementObjectId);          

            // Copies each category from the helper together with its matching Ids property.
            return new LicenseRequirementPreviewChartInfo
            {
                ExpiredLicenses = helper.ExpiredLicenses,
                InvalidLicenses = helper.InvalidLicenses,
                LicenseModelMismatch = helper.LicenseModelMismatch,
                LicensePoolMismatch = helper.LicensePoolMismatch,
                RestrictionMismatch = helper.RestrictionMismatch,
                UnreleasedLicenses = helper.UnreleasedLicenses,
                UsedLicenses = helper.UsedLicenses,

                ExpiredLicensesIds = helper.ExpiredLicensesIds,
                InvalidLicensesIds = helper.InvalidLicensesIds,
                LicenseModelMismatchIds = helper.LicenseModelMismatchIds,
                LicensePoolMismatchIds = helper.LicensePoolMismatchIds,
                RestrictionMismatchIds = helper.RestrictionMismatchIds,
                UnreleasedLicensesIds = helper.UnreleasedLicensesIds,
                UsedLicensesIds = helper.UsedLicensesIds
            };

        }


        public void DeleteLicenseRequirementsAsync(Guid[] licenseRequirementObjIds)
        {
            // Unlike the other wrappers, any exception here is converted to PandoraException, not
            // only ArgumentException.
            try
            {
                Service.DeleteDemandsAsync(licenseRequirementObjIds);
            }
            catch (Exception e)
            {
                throw new PandoraException(e.Message);
            }
        }

        public LicenseRequirementsProcessingStatus GetProcessingStatus()
        {
            var state = talnerex.LicenseManager.BizLogic.Processing.State.ProcessingState.GetState();
            // Only WaitingNext is reported as WaitingNext; every other status is reported as
            // Processing. Reconciliation counts as running while either the workflow or its
            // post-processing runs.
            return new LicenseRequirementsProcessingStatus
            {
                State = state.CurrentStatus == Status.WaitingNext ? Valnonex.Contracts.LicenseManagement.DataContracts.ProcessingState.WaitingNext : Valnonex.Contracts.LicenseManagement.DataContracts.ProcessingState.Processing,
                QueueSize = state.QueueSize,
                ReconciliationWfRunning = state.ReconciliationWfRunning || state.ReconciliationWfPostProcessingRunning,
                BatchProcessingRunning = state.BatchProcessingRunning
            };
        }

        public LicenseRequirementProcessingInfo[] GetLicensesRequirementsInfoByObjectState()
        {
            // Counts demands per object state and reason. The left joins keep rows whose state or
            // reason has no display string, and grouping by the numeric values as well lets the
            // ordering follow them. NOLOCK reads uncommitted data, so counts can include in-flight
            // changes.
            var query = string.Format(@"
                SELECT 
                    s.DisplayString AS State,
                    r.DisplayString AS Reason,
                    COUNT(*) AS [Count]
			    FROM 
				    dbo.LCMLicenseDemandClassBase AS d WITH (NOLOCK) 
			    INNER JOIN 
                    LCMLicenseDemandClassState as c WITH (NOLOCK) ON d.[expression-objectid] = c.[expression-objectid]
			    LEFT OUTER JOIN 
				    spsCommonpickupobjectstatus as s WITH (NOLOCK) ON c.state = s.value
			    LEFT OUTER JOIN 
				    spsCommonpickupobjectstatereason as r WITH (NOLOCK) ON c.reason = r.value
			    GROUP BY 
				    s.displaystring, 
				    r.displaystring, 
				    s.value, 
				    r.value
			    ORDER BY 
				    s.value, 
				    r.value
                ");

            return ProcessLicensesInfoByObjectStateQuery(query);
        }

        public LicenseRequirementProcessingInfo[] GetLicensesInfoByObjectState()
        {
            // Same state and reason breakdown as for demands, applied to license assets.
            var query = string.Format(@"
				select 
					s.displaystring as State, 
					r.displaystring as Reason, 
					count(*) as [Count]
				from 
					dbo.SPSAssetClassLicense as d with (nolock) 
				inner join 
					SPSAssetClassLicenseState as c with (nolock) on d.[expression-objectid] = c.[expression-objectid]
				left outer join 
					spsCommonpickupobjectstatus as s with (nolock) on c.state = s.value
				left outer join 
					spsCommonpickupobjectstatereason as r with (nolock) on c.reason = r.value
				group by 
					s.displaystring, 
					r.displaystring, 
					s.value, 
					r.value
				order by 
					s.value, 
					r.value
                ");

            return ProcessLicensesInfoByObjectStateQuery(query);
        }

        /// <summary>
        /// Shared by both breakdowns; it relies on the queries aliasing their columns as State,
        /// Reason and Count.
        /// </summary>
        private LicenseRequirementProcessingInfo[] ProcessLicensesInfoByObjectStateQuery(string query)
        {
            var licenses = talnerex.LicenseManager.BizLogic.Components.DataLayerHelper.GetValuesCollection(query);

            var result = new List<LicenseRequirementProcessingInfo>();
            foreach (System.Data.DataRow row in licenses)
            {
                var current = new LicenseRequirementProcessingInfo
                                  {
                                      State = ConvertHelper.ParseString(row["State"]),
                                      Reason = ConvertHelper.ParseString(row["Reason"]),
                                      Count = ConvertHelper.ParseInt(row["Count"])
                                  };

                result.Add(current);
            }

            return result.ToArray();
        }

        public LicenseRequirementTrendInfo[] GetLicensesRequirementTrend()
        {
            // Counts demands created in the last 30 days, for software flagged toLicense, per
            // calendar day. Days without demands produce no row, so the result can hold fewer than
            // 30 entries, and TOP 30 caps it at 30.
            var query = string.Format(
		        @"
                select top 30 
                    lrqs.year, 
                    lrqs.month, 
                    lrqs.day,
                    lrqs.[ShortDate] as [Date],
                    count( lrqs.id)  as [Value] 
                from 
                (
                    select 
                        DATEPART(year, LRQ.CreateDate) as year,
                        DATEPART(month,LRQ.CreateDate) as month,
                        DATEPART(dd,LRQ.CreateDate) as day,
                        convert( nvarchar(10), cast(LRQ.CreateDate as date ))  as [ShortDate],
                        LRQ.id  as [id]
                    from LCMLicenseDemandClassBase LRQ
                    inner join 
                        SPSSoftwareClassBase sw on sw.ID = LRQ.Software
                    where 
                        sw.toLicense = 1  
                        AND LRQ.CreateDate > dateadd( day, -30 , getdate())
                ) lrqs
                group by 
                    lrqs.year, 

                    lrqs.month, 
                    lrqs.day, 
                    lrqs.[ShortDate]
                order by 
                    lrqs.[ShortDate]
                ");

            var demands = talnerex.LicenseManager.BizLogic.Components.DataLayerHelper.GetValuesCollection(query);

            var result = new List<LicenseRequirementTrendInfo>();
            foreach(System.Data.DataRow row in demands)
            {
                // The query aliases year, month and day in lower case; DataRow column lookup
                // ignores case by default, so these names still resolve.
                var current = new LicenseRequirementTrendInfo
                {
                    Year = ConvertHelper.ParseInt(row["Year"]),
                    Month = ConvertHelper.ParseInt(row["Month"]),
                    Day = ConvertHelper.ParseInt(row["Day"]),
                    Date = ConvertHelper.ParseString(row["Date"]),
                    Value = ConvertHelper.ParseInt(row["Value"])
                };

                result.Add(current);
            }

            return result.ToArray();
        }

        /// <summary>
        /// The demand service is resolved from ServiceProviderManager on first access and reused on
        /// later calls.
        /// </summary>
        private ILicenseDemand Service => _licenseDemandService
                                          ?? (_licenseDemandService = ServiceProviderManager.GetService<ILicenseDemand>());

        private ILicenseDemand _licenseDemandService;
    }
}
