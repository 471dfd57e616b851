/*
 * Builds SQL Server recursive queries that walk the software suite relation from one software in
 * either direction, and turns the returned rows into hierarchy items. The bool overload picks the
 * direction. Each query returns Id and ParentId columns, and the rows directly related to the
 * given software have a null ParentId.
 */
using Valnonex.Contracts.LicenseManagement.DataContracts;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Valnonex.LicenseManager.BizLogic.Helpers
{
    internal static class SoftwareUpgradeHierarchyHelper
    {
        /// <summary>
        /// true selects the walk that starts from the IncludedIntoSuiteByTheUser side
        /// (GetQueryForHierarchyFromOuter). false selects the walk from the SuiteSoftwareByTheUser
        /// side (the private single-argument overload).
        /// </summary>
        public static string GetQueryForHierarchyFromInner(Guid softwareId, bool fromOuterToInner)
        {
            if (fromOuterToInner)
            {
                return GetQueryForHierarchyFromOuter(softwareId);
            }

            return GetQueryForHierarchyFromInner(softwareId);
        }

        public static List<SoftwareUpgradeHierarchyItem> CastToUIStructure(DataRowCollection rows)
        {
            // The HashSet drops rows that the item's equality treats as the same, which can happen
            // when a software is reached by more than one path. The returned list follows set
            // enumeration order, not row order.
            var result = new HashSet<SoftwareUpgradeHierarchyItem>();

            foreach(DataRow row in rows)
            {
                var hierarchyItem = CreateHierarchyItemFromDataRow(row);

                result.Add(hierarchyItem);
            }

            return result.ToList();
        }

        private static string GetQueryForHierarchyFromInner(Guid softwareId)
        {
            // Anchor rows are the relations where the given software is SuiteSoftwareByTheUser.
            // Each recursive step follows a relation whose SuiteSoftwareByTheUser is the previous
            // row's IncludedIntoId. recLevel < 20 stops the recursion, so at most levels 0 to 20
            // are returned, even if the relation contains a cycle.
            var query = 
                $@"WITH Software(IncludedId, IncludedIntoId, recLevel) AS 
	                    (SELECT  CAST(NULL AS uniqueidentifier) AS IncludedId, 
	                    IncludedIntoSuiteByTheUser AS IncludedIntoId,
	                    0 as recLevel
	                    FROM [SchemaRelation-SPSSoftwareClassBase2SPSSoftwareClassBase3] rel
	                    WHERE rel.SuiteSoftwareByTheUser = '{softwareId}'

	                    UNION ALL
	                    SELECT SuiteSoftwareByTheUser AS IncludedId, 
	                    IncludedIntoSuiteByTheUser AS IncludedIntoId,
	                    recLevel + 1 as recLevel
	                    FROM [SchemaRelation-SPSSoftwareClassBase2SPSSoftwareClassBase3] rel
	                    INNER JOIN Software soft
	                    ON soft.IncludedIntoId = rel.SuiteSoftwareByTheUser
	                    WHERE recLevel < 20
	                    )
	                    SELECT IncludedIntoId AS Id, IncludedId AS ParentId FROM Software";
            return query;
        }
        
        private static string GetQueryForHierarchyFromOuter(Guid softwareId)
        {
            // Mirrors the inner query. It anchors on relations where the software is
            // IncludedIntoSuiteByTheUser, and each step returns the software included into the
            // previous row's IncludedId, with the same depth limit.
            var query =
                $@"WITH Software(IncludedIntoId, IncludedId, recLevel) AS 
	                    (SELECT CAST(NULL AS uniqueidentifier) AS IncludedIntoId, 
	                    SuiteSoftwareByTheUser AS IncludedId,
	                    0 as recLevel
	                    FROM [SchemaRelation-SPSSoftwareClassBase2SPSSoftwareClassBase3] rel
	                    WHERE rel.IncludedIntoSuiteByTheUser = '{softwareId}'

	                    UNION ALL
	                    SELECT IncludedIntoSuiteByTheUser AS IncludedIntoId, 
	                    SuiteSoftwareByTheUser AS IncludedId,
	                    recLevel + 1 as recLevel
	                    FROM [SchemaRelation-SPSSoftwareClassBase2SPSSoftwareClassBase3] rel
	                    INNER JOIN Software soft
	                    ON soft.IncludedId = rel.IncludedIntoSuiteByTheUser
	                    WHERE recLevel < 20
	                    )
	                    SELECT IncludedId AS Id, IncludedIntoId AS ParentId FROM Software";
            return query;
        }

        private static SoftwareUpgradeHierarchyItem CreateHierarchyItemFromDataRow(DataRow row)
        {
            // Id must parse, or Guid.Parse throws FormatException. A DBNull ParentId becomes an
            // empty string, fails TryParse and stays null.
            var id = Guid.Parse(row["Id"].ToString());
            Guid? parentId = new Guid?();
            if (Guid.TryParse(row["ParentId"].ToString(), out Guid parsedParentId))
            {
                parentId = parsedParentId;
            }

            return new SoftwareUpgradeHierarchyItem(id, parentId);
        }
    }
}
