/*
 * Builds license-model totals for a set of software IDs from two SQL aggregations: one over
 * license demands (required, assigned, licensed) and one over licenses (available, unused,
 * unlimited). Each query returns a dictionary keyed by license model ID. The union of both key
 * sets gives one LicenseModelDemandSummary per model, filled from whichever side has the model. A
 * model found on only one side keeps default values for the other side's fields.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Valnonex.Common;
using Valnonex.Contracts.LicenseManagement.DataContracts;
using talnerex.LicenseManager.BizLogic.Components;

namespace Valnonex.LicenseManager.BizLogic.Services
{
	public class SoftwareLicenseSummaryService
	{
		public static IEnumerable<LicenseModelDemandSummary> GetLicenseModelsSummary(List<Guid> softwareIdList)
		{
			var demandSpecificSummary = GetDemandSpecificLicenseModelSummary(softwareIdList);
			var licenseSpecificSummary = GetLicenseSpecificLicenseModelSummary(softwareIdList);

			var allLicenseModelIds = new HashSet<Guid>(demandSpecificSummary.Keys);
			var licenseModelIdsFromParserLicenses = new HashSet<Guid>(licenseSpecificSummary.Keys);
			// The union keeps models that have only demands or only licenses.
			allLicenseModelIds.UnionWith(licenseModelIdsFromParserLicenses);

			var summaryResult = new List<LicenseModelDemandSummary>();
			// Results follow HashSet enumeration order, which is not a defined sort order.
			foreach (var licenseModelId in allLicenseModelIds)
			{
				var summaryItem = new LicenseModelDemandSummary()
				{
					Id = licenseModelId
				};
				if (demandSpecificSummary.TryGetValue(licenseModelId, out DemandSpecificLicenseModelSummary demandSummary))
				{
					summaryItem.Missing = demandSummary.Missing;
					summaryItem.Licensed = demandSummary.Licensed;
					summaryItem.Required = demandSummary.Required;
					summaryItem.Name = demandSummary.Name;
				}

				if (licenseSpecificSummary.TryGetValue(licenseModelId, out LicenseSpecificLicenseModelSummary licenseSummary))
				{
					summaryItem.Available = licenseSummary.Available;
					summaryItem.Unused = licenseSummary.Unused;
					summaryItem.Unlimited = licenseSummary.Unlimited;
					// Both queries take the name from LCMLicenseModelClassBase by model ID, so
					// overwriting the demand-side name keeps the same value.
					summaryItem.Name = licenseSummary.Name;
				}

				summaryResult.Add(summaryItem);
			}

			return summaryResult;
		}

		private static Dictionary<Guid, DemandSpecificLicenseModelSummary> GetDemandSpecificLicenseModelSummary(IEnumerable<Guid> softwareIds)
		{
			var softwareIdsSql = DataLayerHelper.BuildInCondition("d.Software", softwareIds);

			// Required counts d.[Count] only for demands whose state is non-null and not one of
			// the five listed states. Assignments are summed per demand in the subquery before the
			// join, so a demand with several assignment rows is not repeated and its Count is not
			// added more than once. The inner joins drop demands that lack a software, state or
			// model row.
			var rows = DataLayerHelper.ExecuteComand($@"SELECT 
                    d.LicenseModel, 
                    m.Name AS LicenseModelName,
                    SUM(ISNULL(case when st.State IS NOT NULL AND st.State NOT IN ({(int)L02L_LCMDemandLicenseState.L02L_LCMDemandLicenseState_DemandTask}, {(int)L02L_LCMDemandLicenseState.L02L_LCMDemandLicenseState_ManualLicenseAssignment}, {(int)L02L_LCMDemandLicenseState.L02L_LCMDemandLicenseState_OptimizationProposal}, {(int)L02L_LCMDemandLicenseState.L02L_LCMDemandLicenseState_LicenseAssigned}, {(int)L02L_LCMDemandLicenseState.L02L_LCMDemandLicenseState_AssetAlreadyAssigned}) THEN d.[Count] ELSE 0 END, 0)) as Required, 
                    SUM(ISNULL(da.[Count], 0)) as Assigned,
                    SUM(ISNULL(st.AssignedLicensesCount, 0)) as Licensed
                    FROM LCMLicenseDemandClassBase AS d with (nolock)
                    INNER JOIN SPSSoftwareClassBase s with (nolock) ON d.Software = s.Id
                    INNER JOIN LCMLicenseDemandClassState st with (nolock) ON d.[Expression-ObjectID] = st.[Expression-ObjectID]
                    INNER JOIN LCMLicenseModelClassBase m with (nolock) ON m.Id = d.LicenseModel
                    LEFT JOIN (select [Expression-ObjectID], sum(count) as [Count] 
								from LCMLicenseDemandClassLicenseAssignment with (nolock) 								
								group by [Expression-ObjectID]
								) da on da.[Expression-ObjectID] = d.[Expression-ObjectID]
                    WHERE {softwareIdsSql}
                    GROUP BY d.LicenseModel, m.Name").Rows;

			var result = new Dictionary<Guid, DemandSpecificLicenseModelSummary>();
			foreach (DataRow row in rows)
			{
				int required = ConvertHelper.ParseInt(row["Required"], 0);
				int assigned = ConvertHelper.ParseInt(row["Assigned"], 0);
				var summaryValue = new DemandSpecificLicenseModelSummary
				{
					Name = ConvertHelper.ParseString(row["LicenseModelName"]),
					Missing = required - assigned,
					Licensed = ConvertHelper.ParseInt(row["Licensed"], 0),
					Required = required
				};
				var key = ConvertHelper.ParseGuid(row["LicenseModel"]);
				// Add throws on a duplicate key, so this relies on each license model appearing in
				// only one grouped row.
				result.Add(key, summaryValue);
			}

			return result;
		}

		private static Dictionary<Guid, LicenseSpecificLicenseModelSummary> GetLicenseSpecificLicenseModelSummary(IEnumerable<Guid> softwareIds)
		{
			var softwareIdsSql = DataLayerHelper.BuildInCondition("s.Id", softwareIds);

			// For each license, BaseLicenseExists is 1 when its count is infinite and an
			// association row names it as BaseLicense with BaseLicenseAvailable 0. Such licenses
			// add 0 to Available: licenses with Available 5 and 3, where the second is flagged,
			// give 5. Unlimited is summed over the flagged-infinite licenses before being read as
			// a bool.
			var rows = DataLayerHelper.ExecuteComand(@"WITH LicenseStatistics AS (
                    SELECT l.LicenseModel,
                    m.Name AS LicenseModelName,
                    ISNULL(ls.AvailableCount, 0) as Available,
                    ISNULL(ls.FreeCount, 0) as Unused,
                    ISNULL(ls.CountInfinite, 0) as [Unlimited],
                    CASE WHEN EXISTS(SELECT '' 
	                    FROM SPSAssetClassLicenseBaseLicense assoc with (nolock) 
	                    WHERE l.[ID] = assoc.BaseLicense 
	                    AND ls.CountInfinite = 1 
	                    AND assoc.BaseLicenseAvailable = 0) THEN 1 ELSE 0 END as BaseLicenseExists
                    FROM SPSSoftwareClassBase s with (nolock)
                    INNER JOIN SPSAssetClassLicense l on s.Id = l.Software
                    INNER JOIN SPSAssetClassLicenseState ls with (nolock) ON ls.[Expression-ObjectID] = l.[Expression-ObjectID]
                    INNER JOIN LCMLicenseModelClassBase m with (nolock) ON m.Id = l.LicenseModel
                    WHERE " + softwareIdsSql + @"
                    )
                    SELECT 
                    ls.LicenseModel,
                    ls.LicenseModelName,
                    SUM(ls.Unused) as Unused,
                    SUM(ls.[Unlimited]) as [Unlimited],
                    SUM(CASE WHEN ls.BaseLicenseExists = 1 THEN 0 ELSE ls.Available END) as Available
                    FROM LicenseStatistics ls
                    GROUP BY ls.LicenseModel, ls.LicenseModelName").Rows;

			var result = new Dictionary<Guid, LicenseSpecificLicenseModelSummary>();
			foreach (DataRow row in rows)
			{
				var summaryValue = new LicenseSpecificLicenseModelSummary
				{
					Name = ConvertHelper.ParseString(row["LicenseModelName"]),
					Available = ConvertHelper.ParseInt(row["Available"], 0),
					Unused = ConvertHelper.ParseInt(row["Unused"], 0),
					Unlimited = ConvertHelper.ParseBool(row["Unlimited"], false)
				};
				var key = ConvertHelper.ParseGuid(row["LicenseModel"]);
				result.Add(key, summaryValue);
			}

			return result;
		}

		/// <summary>
		/// Per-model totals from the license query, merged into LicenseModelDemandSummary by
		/// GetLicenseModelsSummary.
		/// </summary>
		private class LicenseSpecificLicenseModelSummary
		{
			public string Name { get; set; }
			public int Available { get; set; }
			public int Unused { get; set; }
			public bool Unlimited { get; set; }
		}

		/// <summary>
		/// Per-model totals from the demand query, merged into the same summary items.
		/// </summary>
		private class DemandSpecificLicenseModelSummary
		{
			public string Name { get; set; }
			public int Missing { get; set; }
			public int Licensed { get; set; }
			public int Required { get; set; }
		}
	}
}
