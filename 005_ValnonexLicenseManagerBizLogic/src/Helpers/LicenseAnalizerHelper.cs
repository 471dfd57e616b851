/*
 * Sorts the license objects that could serve one license demand into seven categories (invalid,
 * expired, unreleased, pool-scope mismatch, license-model mismatch, restriction mismatch and used)
 * and stores a count and an ID list for each on the instance.
 * FillLicenseRequirementPreviewUsageRights reads the demand row once, then runs one query per
 * category. For each query an *Expression method builds a where-clause from the demand's software,
 * license model, target and scope IDs, and GetLicenseIds loads the distinct matching license
 * object IDs. Most expressions share the same software-or-downgrade clause, the same
 * target-restriction clause and, through AddLicensePoolRestriction, the same pool-scope clause.
 * They differ in validation result, availability, state codes, free-count test and license-model
 * test. The result properties hold their defaults (zero counts, null lists) until that method has
 * run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using talnerex.LicenseManager.BizLogic.Common.DataContracts;
using talnerex.SPS.DataLayer;
using Valnonex.Common;
using Valnonex.Contracts.LicenseManagement.DataContracts;
using System.Diagnostics.CodeAnalysis;

namespace Valnonex.LicenseManager.BizLogic.Helpers
{
    /// <summary>
    /// Each instance holds the results of one analysis. The static IDs below are resolved by name
    /// through the schema reader when the type is first initialized, so a failed schema lookup
    /// surfaces at first use of the class.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class LicenseAnalizerHelper
    {
        /// <summary>
        /// Both scope filters accept a pool linked to this cost center as well as the demand's own
        /// cost center, so pools tied to it match every demand that has a cost center.
        /// </summary>
        public static Guid GlobalCostCenterID = new Guid("816361e3-13e6-4b44-96a9-fb44c63a8e36");

        /// <summary>
        /// Gets the ObjectId of the LCMLicenseDemandClassBase
        /// </summary>
        public static Guid LCMLicenseDemandClassBaseId = SPSDataEngineSchemaReader.ClassGetIDFromName("LCMLicenseDemandClassBase");
        /// <summary>
        /// The class queried by GetLicenseIds; every category expression is evaluated against
        /// objects of this class.
        /// </summary>
        public static Guid SPSAssetClassLicenseId = SPSDataEngineSchemaReader.ClassGetIDFromName("SPSAssetClassLicense");

        /// <summary>
        /// Pairs a list of license object IDs with a summed count. In AddRange a SumCount of -1 is
        /// sticky and is never added to.
        /// </summary>
        public class ObjectsCountInfo
        {
            /// <summary>
            /// The IDs of the SPSAssetClassLicense object
            /// </summary>
            private List<Guid> _objectIds;

            /// <summary>
            /// List of ids of license objects
            /// </summary>
            public List<Guid> ObjectIds
            {
                // The getter never returns null. Assigning null and reading again yields a fresh
                // empty list, which GetLicenseIds relies on when no ObjId column is returned.
                get
                {
                    if(_objectIds == null)
                    {
                        _objectIds = new List<Guid>();
                    }

                    return _objectIds;
                }
                set
                {
                    _objectIds = value;
                }
            }

            /// <summary>
            /// Starts at zero, so a new instance merged through AddRange adds nothing until filled.
            /// </summary>
            private int _sumCount = 0;

            /// <summary>
            /// The sum of the 'Count' of SPSAssetClassLicense objects in SPSLCMLicenseState objects
            /// </summary>
            public int SumCount
            {
                get
                {
                    return _sumCount;
                }
                set
                {
                    _sumCount = value;
                }
            }

            /// <summary>
            /// Merges another result into this one. If the incoming SumCount is -1 the result
            /// becomes -1. If this one is already -1 it stays -1. Otherwise the counts add, for
            /// example 3 merged with 4 gives 7, 3 merged with -1 gives -1, and -1 merged with 5
            /// stays -1. A null argument throws NullReferenceException.
            /// </summary>
            public void AddRange(ObjectsCountInfo info)
            {
                if (info.SumCount == -1)
                {
                    _sumCount = -1;
                }
                else if (_sumCount != -1)
                {
                    _sumCount += info.SumCount;
                }

                // IDs are added only if not already present, using a linear Contains per ID. The
                // count is still added in full, so after merging overlapping sets SumCount can
                // exceed ObjectIds.Count.
                foreach (Guid id in info.ObjectIds)
                {
                    if (!ObjectIds.Contains(id))
                    {
                        ObjectIds.Add(id);
                    }
                }
            }
        }

        #region NonStatic Functions
        /// <summary>
        /// Analyse a LicenseRequirement and sort out the usage rights in categories.
        /// </summary>
        public void FillLicenseRequirementPreviewUsageRights(Guid licenseRequirementObjectId)
        {
            // Throws if no demand row matches the ID. Every category query below is built from
            // this single snapshot.
            LicenseRequirementPreviewInfo info = GetSelectedDemandInfo(licenseRequirementObjectId);

            ObjectsCountInfo sumInfo;
            // Seven separate queries run in sequence, each replacing sumInfo. The categories can
            // overlap: any license matched as expired also meets the invalid filter, because both
            // require validation result not 1 and availability 1, and state 116 is in the invalid
            // state list.
            sumInfo = GetInvalidLicenses(info);
            InvalidLicenses = sumInfo.SumCount;
            InvalidLicensesIds = sumInfo.ObjectIds;

            sumInfo = GetExpiredLicenses(info);
            ExpiredLicenses = sumInfo.SumCount;
            ExpiredLicensesIds = sumInfo.ObjectIds;

            // UnreleasedLicenses comes from the unavailable filter, which requires Availability
            // other than 1. It is therefore disjoint from the invalid and expired results, which
            // require Availability = 1.
            sumInfo = GetUnavailableLicenses(info);
            UnreleasedLicenses = sumInfo.SumCount;
            UnreleasedLicensesIds = sumInfo.ObjectIds;

            sumInfo = GetLicensesWithMismatchingScope(info);
            LicensePoolMismatch = sumInfo.SumCount;
            LicensePoolMismatchIds = sumInfo.ObjectIds;

            sumInfo = GetLicensesWithMismatchingLicenseModel(info);
            LicenseModelMismatch = sumInfo.SumCount;
            LicenseModelMismatchIds = sumInfo.ObjectIds;

            sumInfo = GetLicensesWithMismatchingRestriction(info);
            RestrictionMismatch = sumInfo.SumCount;
            RestrictionMismatchIds = sumInfo.ObjectIds;

            sumInfo = GetUsedLicenses(info);
            UsedLicenses = sumInfo.SumCount;
            UsedLicensesIds = sumInfo.ObjectIds;
        }

        /// <summary>
        /// Loads the demand with all the attributes the category filters need, in one query by
        /// object ID. Null or unparsable columns fall back to Guid.Empty, an empty string or 0. An
        /// empty Location, Ou or CostCenter then drops that scope from the filters.
        /// </summary>
        private LicenseRequirementPreviewInfo GetSelectedDemandInfo(Guid licenseRequirementObjectId)
        {
            // Each selected path is given an alias, and the row reads below use those aliases, so
            // renaming an alias means changing the matching row lookup.
            DataTable dt = FragmentRequestBase.SimpleLoad(LCMLicenseDemandClassBaseId,
                    " ID, Software, LicenseModel, [Count], Target, Target.T(SPSComputerClassBase).ID as ComputerID,\r\n" +
                  "                  T(SPSCommonClassBase).Location as Location, T(SPSCommonClassBase).CostCenter as CostCenter, T(SPSCommonClassBase).OU as OU, \r\n" +
                  "                  T(LCMLicenseDemandClassState).State as State,\r\n" +
                  "\t\t\t\t  Software.Manufacturer as  SoftwareManufacturer, Software.Name as SoftwareName, Software.Version as SoftwareVersion,\r\n" +
                  "\t\t\t\t  Software.T(SPSCommonClassBase).OU as TenantId",
                         $"[Expression-ObjectID] = '{licenseRequirementObjectId}'");

            // Only the first row is read. An empty table throws here before any category is
            // computed.
            var row = dt.Rows[0];

            var item = new LicenseRequirementPreviewInfo();
            // ID is parsed without a fallback, unlike the other columns.
            item.Id = ConvertHelper.ParseGuid(row["ID"]);
            // A missing or unparsable state becomes -1 before the cast to LicenseDemandState.
            item.State = (LicenseDemandState)ConvertHelper.ParseInt(row["State"], -1);
            item.Location = ConvertHelper.ParseGuid(row["Location"], Guid.Empty);
            item.CostCenter = ConvertHelper.ParseGuid(row["CostCenter"], Guid.Empty);
            item.Ou = ConvertHelper.ParseGuid(row["OU"], Guid.Empty);
            item.Computer = ConvertHelper.ParseGuid(row["ComputerID"], Guid.Empty);
            // Software and LicenseModel are written into every category filter. If either is
            // empty, the filters compare against the empty GUID text.
            item.Software = ConvertHelper.ParseGuid(row["Software"], Guid.Empty);
            item.LicenseModel = ConvertHelper.ParseGuid(row["LicenseModel"], Guid.Empty);
            item.Target = ConvertHelper.ParseGuid(row["Target"], Guid.Empty);
            item.SoftwareName = ConvertHelper.ParseString(row["SoftwareName"], string.Empty);
            item.SoftwareVersion = ConvertHelper.ParseString(row["SoftwareVersion"], string.Empty);
            item.Manufacturer = ConvertHelper.ParseGuid(row["SoftwareManufacturer"], Guid.Empty);
            item.Count = ConvertHelper.ParseInt(row["Count"], 0);
            // The TenantId alias is read from the software's OU, not the demand's, and stored as
            // CompanyCode.
            item.CompanyCode = ConvertHelper.ParseGuid(row["TenantId"], Guid.Empty);
            return item;
        }

        /// <summary>
        /// Finds licenses that pass the usable-license test but whose capacity is held for other
        /// targets, or whose device restrictions for this software leave out the demand's target.
        /// </summary>
        private ObjectsCountInfo GetLicensesWithMismatchingReservations(LicenseRequirementPreviewInfo info)
        {
            return GetLicenseIds(GetLicensesWithMismatchingReservationsExpression(info));
        }

        /// <summary>
        /// Builds the filter in two parts: the usable-license conditions, then an OR of the two
        /// reservation conditions wrapped in one parenthesised group.
        /// </summary>
        private StringBuilder GetLicensesWithMismatchingReservationsExpression(LicenseRequirementPreviewInfo info)
        {
            StringBuilder sb = new StringBuilder();

            // main rights
            sb.AppendFormat("(Software = '{0}' OR (AllowDowngrades = 1 AND Software.LicensesValidFor.ID = '{0}'))", info.Software);
            // Only licenses with remaining capacity qualify: a free count above zero, or an
            // infinite count.
            sb.AppendFormat(" AND (T(SPSAssetClassLicenseState).FreeCount > 0 OR T(SPSAssetClassLicenseState).CountInfinite = 1)");
            sb.AppendFormat(" AND LicenseModel = '{0}'", info.LicenseModel);
            // The placeholders are out of order: {2} takes 1 while {0} and {1} take 111 and 112,
            // so the text is "ValidationResult = 1 AND ... State IN (111, 112)".
            sb.AppendFormat(" AND ValidationResult = {2} AND T(SPSAssetClassLicenseState).State IN ({0}, {1})",
                            111,
                            112,
                            1);

            // mismatching reservations
            sb.AppendFormat(" AND ( (Type <> 20");
            // The interpolated text is then parsed again by AppendFormat as a format string, so
            // only brace-free values may be inserted. GUIDs in default format have none. The
            // subquery looks for exclusive-usage rows on the same license for a different target
            // with unassigned capacity, for example Count 5 and AssignedCount 3 leaves 2 > 0 and
            // matches.
            sb.AppendFormat($" AND EXISTS(SUBQUERY(SPSAssetClassLicenseExclusiveUsage as r, r.id,\r\n" +
                            $"\t\t\t\t\t\tr.[Expression-ObjectID] = base.[Expression-ObjectID] AND r.ValidForTarget <> '{info.Target}' AND (r.[Count] - r.AssignedCount) > 0))) )");
            // The second alternative matches licenses that are restricted to devices with this
            // software, yet have no restriction row naming the demand's target.
            sb.AppendFormat($" OR (EXISTS(SUBQUERY([SchemaRelation-SPSAssetClassLicense2LCMDemandEntityClassBase] as r1, r1.id, r1.RestrictedOnDevices = base.[ID]\r\n" +
                            $"\t\t\t\t\t\t\t\tand r1.RestrictedOnDevices.Software ='{info.Software}')) \r\n");
            sb.AppendFormat($"\t\t\t\t\t\t\t\t\tAND NOT EXISTS(SUBQUERY([SchemaRelation-SPSAssetClassLicense2LCMDemandEntityClassBase] as r, r.id,\r\n" +
                            $"\t\t\t\t\t\t\t\t\tr.RestrictedOnDevices = base.[ID] AND r.Licenses = '{info.Target}')) )");

            return sb;
        }

        /// <summary>
        /// Counts usable licenses for this software, model and target whose pool fails at least one
        /// of the demand's scopes.
        /// </summary>
        private ObjectsCountInfo GetLicensesWithMismatchingScope(LicenseRequirementPreviewInfo info)
        {
            return GetLicenseIds(GetLicensesWithMismatchingScopeExpression(info));
        }

        /// <summary>
        /// Negates AddLicensePoolRestriction: that method ANDs together one clause per scope, and
        /// this one ORs their negations. When at least one scope is set, the two results are
        /// complementary within the same base conditions.
        /// </summary>
        private StringBuilder GetLicensesWithMismatchingScopeExpression(LicenseRequirementPreviewInfo info)
        {
            var sb = new StringBuilder();

            // main rights
            sb.AppendFormat("(Software = '{0}' OR (AllowDowngrades = 1 AND Software.LicensesValidFor.ID = '{0}'))", info.Software);
            sb.AppendFormat(" AND (T(SPSAssetClassLicenseState).FreeCount > 0 OR T(SPSAssetClassLicenseState).CountInfinite = 1)");
            sb.AppendFormat(" AND LicenseModel = '{0}'", info.LicenseModel);
            sb.AppendFormat(" AND ValidationResult = {2} AND T(SPSAssetClassLicenseState).State IN ({0}, {1})",
                            111,
                            112,
                            1);

            // Target
            sb.AppendFormat($" AND (NOT EXISTS(SUBQUERY([SchemaRelation-SPSAssetClassLicense2LCMDemandEntityClassBase] as r1, r1.id, r1.RestrictedOnDevices = base.[ID]\r\n" +
                            $"\t\t\t\t\t\t\tand r1.RestrictedOnDevices.Software ='{info.Software}')) \r\n");
            sb.AppendFormat($"\t\t\t\t\t\t\t\t\tOR EXISTS(SUBQUERY([SchemaRelation-SPSAssetClassLicense2LCMDemandEntityClassBase] as r, r.id,\r\n" +
                            $"\t\t\t\t\t\t\t\t\tr.RestrictedOnDevices = base.[ID] AND r.Licenses = '{info.Target}')) )");

            // Scopes
            sb.Append(" AND (1=0 ");
            // The group opened above starts with 1=0, so it stays false unless a scope branch adds
            // an alternative. With Location, Ou and CostCenter all empty this category matches
            // nothing and its count is 0.
            if (info.Location != Guid.Empty)
            {
                // A location mismatch needs both conditions: no full-hierarchy pool linked to any
                // parent of the demand's location, and no non-hierarchy pool linked directly to
                // that location.
                sb.AppendFormat($" OR (NOT EXISTS(SUBQUERY([SchemaRelation-LCMLicensePoolClassBase2SPSLocationClassBase] as lpr1, lpr1.ID, lpr1.UsageLocations = base.LicensePool AND base.LicensePool.FullHierarchyLocation = 1 AND lpr1.LicensePools IN SUBQUERY([Schema-PC-SPSLocationType-SPSCommonClassBase-Location] AS loc, loc.Parent, loc.Child = '{info.Location}') ))");
                sb.AppendFormat($" AND NOT EXISTS(SUBQUERY([SchemaRelation-LCMLicensePoolClassBase2SPSLocationClassBase] as lpr2, lpr2.ID, lpr2.UsageLocations = base.LicensePool AND base.LicensePool.FullHierarchyLocation = 0 AND lpr2.LicensePools = '{info.Location}')) )");
            }
            if (info.Ou != Guid.Empty)
            {
                sb.AppendFormat($" OR (NOT EXISTS(SUBQUERY([SchemaRelation-LCMLicensePoolClassBase2SPSOrgUnitClassBase] as lpr3, lpr3.ID, lpr3.UsageOrgUnits = base.LicensePool AND base.LicensePool.FullHierarchyOU = 1 AND lpr3.LicensePools IN SUBQUERY([Schema-PC-SPSOrgUnitType-SPSCommonClassBase-OU] AS ou, ou.Parent, ou.Child = '{info.Ou}') ))");
                sb.AppendFormat($" AND NOT EXISTS(SUBQUERY([SchemaRelation-LCMLicensePoolClassBase2SPSOrgUnitClassBase] as lpr4, lpr4.ID, lpr4.UsageOrgUnits = base.LicensePool AND base.LicensePool.FullHierarchyOU = 0 AND lpr4.LicensePools = '{info.Ou}')) )");
            }
            // The cost-center mismatch is a single test: the pool has no usage link to either the
            // global cost center or the demand's cost center.
            if (info.CostCenter != Guid.Empty)
            {
                sb.AppendFormat($" OR NOT EXISTS(SUBQUERY([SchemaRelation-LCMLicensePoolClassBase2SPSCostCenterClassBase] as lpr, lpr.ID, lpr.UsageCostCenters = base.LicensePool AND lpr.LicensePools IN ('{GlobalCostCenterID}', '{info.CostCenter}') ))");
            }
            // Closes the OR group opened with 1=0.
            sb.Append(")");
            return sb;
        }

        private ObjectsCountInfo GetUnavailableLicenses(LicenseRequirementPreviewInfo info)
        {
            return GetLicenseIds(GetUnavailableLicensesExpression(info));
        }

        /// <summary>
        /// Matches licenses for this software and model that are not valid and not available, in
        /// any of the listed states, with no free-count requirement.
        /// </summary>
        private StringBuilder GetUnavailableLicensesExpression(LicenseRequirementPreviewInfo info)
        {
            var sb = new StringBuilder();

            // main rights
            sb.AppendFormat("(Software = '{0}' OR (AllowDowngrades = 1 AND Software.LicensesValidFor.ID = '{0}'))", info.Software);
            sb.AppendFormat(" AND LicenseModel = '{0}'", info.LicenseModel);
            // Placeholder {0} takes 1 and {1} to {4} take 110, 115, 116 and 114, giving
            // "ValidationResult <> 1 AND Availability <> 1 AND ... State IN (110, 115, 116, 114)".
            sb.AppendFormat(" AND ValidationResult <> {0} AND Availability <> 1 AND T(SPSAssetClassLicenseState).State IN ({1}, {2}, {3}, {4})",
                            1, 110, 115, 116, 114);

            // Target
            sb.AppendFormat($" AND (NOT EXISTS(SUBQUERY([SchemaRelation-SPSAssetClassLicense2LCMDemandEntityClassBase] as r1, r1.id, r1.RestrictedOnDevices = base.[ID])) \r\n" +
                            $"\t\t\t\t\t\t\t\t\tOR EXISTS(SUBQUERY([SchemaRelation-SPSAssetClassLicense2LCMDemandEntityClassBase] as r, r.id,\r\n" +
                            $"\t\t\t\t\t\t\t\t\tr.RestrictedOnDevices = base.[ID] AND r.Licenses = '{info.Target}')) )");

            // Scopes
            AddLicensePoolRestriction(info, sb);

            return sb;
        }

        private ObjectsCountInfo GetInvalidLicenses(LicenseRequirementPreviewInfo info)
        {
            return GetLicenseIds(GetInvalidLicensesExpression(info));
        }

        /// <summary>
        /// Same as the unavailable filter except that Availability must equal 1. The two categories
        /// split the same set of licenses by availability.
        /// </summary>
        private StringBuilder GetInvalidLicensesExpression(LicenseRequirementPreviewInfo info)
        {
            var sb = new StringBuilder();

            // main rights
            sb.AppendFormat("(Software = '{0}' OR (AllowDowngrades = 1 AND Software.LicensesValidFor.ID = '{0}'))", info.Software);
            sb.AppendFormat(" AND LicenseModel = '{0}'", info.LicenseModel);
            // Expands to "ValidationResult <> 1 AND Availability = 1 AND ... State IN (110, 115,
            // 116, 114)".
            sb.AppendFormat(" AND ValidationResult <> {0} AND Availability = 1 AND T(SPSAssetClassLicenseState).State IN ({1}, {2}, {3}, {4})",
                            1, 110, 115, 116, 114);

            // Target
            sb.AppendFormat($" AND (NOT EXISTS(SUBQUERY([SchemaRelation-SPSAssetClassLicense2LCMDemandEntityClassBase] as r1, r1.id, r1.RestrictedOnDevices = base.[ID])) \r\n" +
                $"\t\t\t\t\t\t\t\t\tOR EXISTS(SUBQUERY([SchemaRelation-SPSAssetClassLicense2LCMDemandEntityClassBase] as r, r.id,\r\n" +
                $"\t\t\t\t\t\t\t\t\tr.RestrictedOnDevices = base.[ID] AND r.Licenses = '{info.Target}')) )");

            // Scopes
            AddLicensePoolRestriction(info, sb);

            return sb;
        }

        private ObjectsCountInfo GetExpiredLicenses(LicenseRequirementPreviewInfo info)
        {
            return GetLicenseIds(GetExpiredLicensesExpression(info));
        }

        /// <summary>
        /// Narrows the invalid filter to the single state 116, so its IDs are always a subset of
        /// the invalid IDs.
        /// </summary>
        private StringBuilder GetExpiredLicensesExpression(LicenseRequirementPreviewInfo info)
        {
            var sb = new StringBuilder();

            // main rights
            sb.AppendFormat("(Software = '{0}' OR (AllowDowngrades = 1 AND Software.LicensesValidFor.ID = '{0}'))", info.Software);
            sb.AppendFormat(" AND LicenseModel = '{0}'", info.LicenseModel);
            // Expands to "ValidationResult <> 1 AND Availability = 1 AND ... State IN (116)".
            sb.AppendFormat(" AND ValidationResult <> {0} AND Availability = 1 AND T(SPSAssetClassLicenseState).State IN ({1})",
                            1, 116);

            // Target
            sb.AppendFormat($" AND (NOT EXISTS(SUBQUERY([SchemaRelation-SPSAssetClassLicense2LCMDemandEntityClassBase] as r1, r1.id, r1.RestrictedOnDevices = base.[ID])) \r\n" +
                $"\t\t\t\t\t\t\t\t\tOR EXISTS(SUBQUERY([SchemaRelation-SPSAssetClassLicense2LCMDemandEntityClassBase] as r, r.id,\r\n" +
                $"\t\t\t\t\t\t\t\t\tr.RestrictedOnDevices = base.[ID] AND r.Licenses = '{info.Target}')) )");

            // Scopes
            AddLicensePoolRestriction(info, sb);

            return sb;
        }

        private ObjectsCountInfo GetLicensesWithMismatchingLicenseModel(LicenseRequirementPreviewInfo info)
        {
            return GetLicenseIds(GetLicensesWithMismatchingLicenseModelExpression(info));
        }

        /// <summary>
        /// Keeps every usable-license condition but inverts only the license model test, so these
        /// are licenses that would qualify under another model.
        /// </summary>
        private StringBuilder GetLicensesWithMismatchingLicenseModelExpression(LicenseRequirementPreviewInfo info)
        {
            var sb = new StringBuilder();

            // main rights, especially not LicenseModel
            sb.AppendFormat("(Software = '{0}' OR (AllowDowngrades = 1 AND Software.LicensesValidFor.ID = '{0}'))", info.Software);
            sb.AppendFormat(" AND (T(SPSAssetClassLicenseState).FreeCount > 0 OR T(SPSAssetClassLicenseState).CountInfinite = 1)");
            // Uses <> where the other filters use =. An empty demand model therefore matches every
            // license whose model is not the empty GUID.
            sb.AppendFormat(" AND LicenseModel <> '{0}'", info.LicenseModel);
            sb.AppendFormat(" AND ValidationResult = {2} AND T(SPSAssetClassLicenseState).State IN ({0}, {1})",
                111, 112, 1);

            // Target
            sb.AppendFormat($" AND (NOT EXISTS(SUBQUERY([SchemaRelation-SPSAssetClassLicense2LCMDemandEntityClassBase] as r1, r1.id, r1.RestrictedOnDevices = base.[ID])) \r\n" +
                $"\t\t\t\t\t\t\t\t\tOR EXISTS(SUBQUERY([SchemaRelation-SPSAssetClassLicense2LCMDemandEntityClassBase] as r, r.id,\r\n" +
                $"\t\t\t\t\t\t\t\t\tr.RestrictedOnDevices = base.[ID] AND r.Licenses = '{info.Target}')) )");

            // Scopes
            AddLicensePoolRestriction(info, sb);

            return sb;
        }

        private ObjectsCountInfo GetLicensesWithMismatchingRestriction(LicenseRequirementPreviewInfo info)
        {
            return GetLicenseIds(GetLicensesWithMismatchingRestrictionExpression(info));
        }

        /// <summary>
        /// Keeps the usable-license conditions and pool restriction but negates the target clause.
        /// It finds licenses that carry device restrictions, none of which name the demand's
        /// target.
        /// </summary>
        private StringBuilder GetLicensesWithMismatchingRestrictionExpression(LicenseRequirementPreviewInfo info)
        {
            var sb = new StringBuilder();

            // main rights
            sb.AppendFormat("(Software = '{0}' OR (AllowDowngrades = 1 AND Software.LicensesValidFor.ID = '{0}'))", info.Software);
            sb.AppendFormat(" AND (T(SPSAssetClassLicenseState).FreeCount > 0 OR T(SPSAssetClassLicenseState).CountInfinite = 1)");
            sb.AppendFormat(" AND LicenseModel = '{0}'", info.LicenseModel);
            // Like the reservation and model filters, this yields "ValidationResult = 1 AND ...
            // State IN (111, 112)". The target clause appended after it is wrapped in NOT.
            sb.AppendFormat(" AND ValidationResult = {2} AND T(SPSAssetClassLicenseState).State IN ({0}, {1})",
                111, 112, 1);

            // Target
            sb.AppendFormat($" AND NOT (NOT EXISTS(SUBQUERY([SchemaRelation-SPSAssetClassLicense2LCMDemandEntityClassBase] as r1, r1.id, r1.RestrictedOnDevices = base.[ID])) \r\n" +
                $"\t\t\t\t\t\t\t\t\tOR EXISTS(SUBQUERY([SchemaRelation-SPSAssetClassLicense2LCMDemandEntityClassBase] as r, r.id,\r\n" +
                $"\t\t\t\t\t\t\t\t\tr.RestrictedOnDevices = base.[ID] AND r.Licenses = '{info.Target}')) )");

            // Scopes
            AddLicensePoolRestriction(info, sb);

            return sb;
        }

        private ObjectsCountInfo GetUsedLicenses(LicenseRequirementPreviewInfo info)
        {
            return GetLicenseIds(GetUsedLicensesExpression(info));
        }

        /// <summary>
        /// Matches valid licenses in state 112 only. There is no free-count test, so a fully
        /// assigned license still counts as used.
        /// </summary>
        private StringBuilder GetUsedLicensesExpression(LicenseRequirementPreviewInfo info)
        {
            var sb = new StringBuilder();

            // main rights
            sb.AppendFormat("(Software = '{0}' OR (AllowDowngrades = 1 AND Software.LicensesValidFor.ID = '{0}'))", info.Software);
            sb.AppendFormat(" AND LicenseModel = '{0}'", info.LicenseModel);
            // {1} takes 1 and {0} takes 112, giving "ValidationResult = 1 AND
            // T(SPSAssetClassLicenseState).State IN (112)".
            sb.AppendFormat(" AND ValidationResult = {1} AND T(SPSAssetClassLicenseState).State IN ({0})", 112, 1);

            // Target
            sb.AppendFormat($" AND (NOT EXISTS(SUBQUERY([SchemaRelation-SPSAssetClassLicense2LCMDemandEntityClassBase] as r1, r1.id, r1.RestrictedOnDevices = base.[ID])) \r\n" +
                $"\t\t\t\t\t\t\t\t\tOR EXISTS(SUBQUERY([SchemaRelation-SPSAssetClassLicense2LCMDemandEntityClassBase] as r, r.id,\r\n" +
                $"\t\t\t\t\t\t\t\t\tr.RestrictedOnDevices = base.[ID] AND r.Licenses = '{info.Target}')) )");

            // Scopes
            AddLicensePoolRestriction(info, sb);

            return sb;
        }

        // Returns the ids of the license objects matching the expression
        private ObjectsCountInfo GetLicenseIds(StringBuilder sb)
        {
            // Runs the given where-clause against the license class and returns one entry per
            // distinct matching object.
            var usageRightInfo = new ObjectsCountInfo();
            // Selects only the object ID, aliased ObjId for the read below. AllowDistinct keeps a
            // license that several subquery paths reach from being listed twice.
            var fragment = new FragmentRequestBase(SPSAssetClassLicenseId, ColumnSelectOption.SelectColumns,
                    "[Expression-ObjectID] as ObjId")
            {
                AllowDistinct = true,
                SuppressSecurityColumns = true,
                SuppressTypeIDHelperColumn = true,
                Where = sb.ToString()
            };

            // Runs the query synchronously. Any failure propagates to
            // FillLicenseRequirementPreviewUsageRights and leaves the remaining categories unset.
            fragment.Load();

            // If the result has no ObjId column, the list stays unset, the lazy getter supplies an
            // empty list, and the count is 0.
            if (fragment.DataSet.Tables[0].Columns.Contains("ObjId"))
            {
                usageRightInfo.ObjectIds = new List<Guid>();
                foreach (DataRow row in fragment.DataSet.Tables[0].Rows)
                {
                    usageRightInfo.ObjectIds.Add(ConvertHelper.ParseGuid(row["ObjId"]));
                }
            }

            // The count is the number of matching license objects, not the sum of their seat
            // counts, so a single license for 10 seats adds 1.
            usageRightInfo.SumCount = usageRightInfo.ObjectIds.Count;

            return usageRightInfo;
        }

        // Restricts the licenses to license pools matching the scopes of the demand
        private void AddLicensePoolRestriction(LicenseRequirementPreviewInfo info, StringBuilder sb)
        {
            // Each scope the demand has adds one AND group. An empty scope adds nothing, so a
            // demand with no location, OU or cost center puts no limit on pools.
            if (info.Location != Guid.Empty)
            {
                // Location match: either a full-hierarchy pool has a usage link to the demand's
                // location or one of its parents, or a non-hierarchy pool is linked to that exact
                // location.
                sb.AppendFormat($" AND (EXISTS(SUBQUERY([SchemaRelation-LCMLicensePoolClassBase2SPSLocationClassBase] as lpr1, lpr1.ID, lpr1.UsageLocations = base.LicensePool AND base.LicensePool.FullHierarchyLocation = 1 AND lpr1.LicensePools IN SUBQUERY([Schema-PC-SPSLocationType-SPSCommonClassBase-Location] AS loc, loc.Parent, loc.Child = '{info.Location}') ))");
                sb.AppendFormat($" OR EXISTS(SUBQUERY([SchemaRelation-LCMLicensePoolClassBase2SPSLocationClassBase] as lpr2, lpr2.ID, lpr2.UsageLocations = base.LicensePool AND base.LicensePool.FullHierarchyLocation = 0 AND lpr2.LicensePools = '{info.Location}')) )");
            }
            if (info.Ou != Guid.Empty)
            {
                // OU match follows the same pattern as location, using the org-unit hierarchy and
                // the FullHierarchyOU flag.
                sb.AppendFormat($" AND (EXISTS(SUBQUERY([SchemaRelation-LCMLicensePoolClassBase2SPSOrgUnitClassBase] as lpr3, lpr3.ID, lpr3.UsageOrgUnits = base.LicensePool AND base.LicensePool.FullHierarchyOU = 1 AND lpr3.LicensePools IN SUBQUERY([Schema-PC-SPSOrgUnitType-SPSCommonClassBase-OU] AS ou, ou.Parent, ou.Child = '{info.Ou}') ))");
                sb.AppendFormat($" OR EXISTS(SUBQUERY([SchemaRelation-LCMLicensePoolClassBase2SPSOrgUnitClassBase] as lpr4, lpr4.ID, lpr4.UsageOrgUnits = base.LicensePool AND base.LicensePool.FullHierarchyOU = 0 AND lpr4.LicensePools = '{info.Ou}')) )");
            }
            if (info.CostCenter != Guid.Empty)
            {
                // The cost-center check has no hierarchy: the pool must be linked to the global
                // cost center or to the demand's own cost center.
                sb.AppendFormat($" AND EXISTS(SUBQUERY([SchemaRelation-LCMLicensePoolClassBase2SPSCostCenterClassBase] as lpr, lpr.ID, lpr.UsageCostCenters = base.LicensePool AND lpr.LicensePools IN ('{GlobalCostCenterID}', '{info.CostCenter}') ))");
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// The Number of Licenses which the demand ignores because of an invalid license.
        /// </summary>
        public int InvalidLicenses { get; set; }
        /// <summary>
        /// The Number of Licenses which the demand ignores because of an expired license.
        /// </summary>
        public int ExpiredLicenses { get; set; }
        /// <summary>
        /// The Number of Licenses which the demand ignores because of an unreleased license.
        /// </summary>
        public int UnreleasedLicenses { get; set; }
        /// <summary>
        /// The Number of Licenses which the demand ignores because the licenses scope don't match the demand scopes.
        /// </summary>
        public int LicensePoolMismatch { get; set; }
        /// <summary>
        /// The Number of Licenses which the demand ignores because of a mismatching license model.
        /// </summary>
        public int LicenseModelMismatch { get; set; }
        /// <summary>
        /// The Number of licenses which the demand ignores because of they restricted to different objects
        /// than the target of the installation.
        /// </summary>
        public int RestrictionMismatch { get; set; }
        /// <summary>
        /// The Number of licenses which the demand doesn't ignore.
        /// </summary>
        public int UsedLicenses { get; set; }

        /// <summary>
        /// The list of the SPSAssetClassLicense objects which don't have the ValidationResult set to 'Valid'
        /// </summary>
        public List<Guid> InvalidLicensesIds { get; set; }
        /// <summary>
        /// The list of the SPSAssetClassLicense objects which are expired
        /// </summary>
        public List<Guid> ExpiredLicensesIds { get; set; }
        /// <summary>
        /// The list of the SPSAssetClassLicense objects which don't have Availability set to true
        /// </summary>
        public List<Guid> UnreleasedLicensesIds { get; set; }
        /// <summary>
        /// The list of the SPSAssetClassLicense objects which don't have a matching license scope
        /// </summary>
        public List<Guid> LicensePoolMismatchIds { get; set; }
        /// <summary>
        /// The list of the SPSAssetClassLicense objects which have a LicenseModel, mismatching the demands license model
        /// </summary>
        public List<Guid> LicenseModelMismatchIds { get; set; }
        /// <summary>
        /// The list of the SPSAssetClassLicense objects, restricted to a different device that the one being analyzed
        /// </summary>
        public List<Guid> RestrictionMismatchIds { get; set; }
        /// <summary>
        /// The list of the SPSAssetClassLicense objects which are ready to use
        /// </summary>
        public List<Guid> UsedLicensesIds { get; set; }
        #endregion
    }
}
