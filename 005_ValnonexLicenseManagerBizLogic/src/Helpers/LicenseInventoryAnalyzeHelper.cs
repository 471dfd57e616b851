/*
 * Counts the license demands that relate to one license in five categories and returns each count
 * together with the matching demand object ids. GetLicenseEntitlementsInfo first reads the
 * license's id, software, license model, pool and the pool's two inheritance flags through
 * GetSelectedLicenseInfo. It then builds one filter expression per category and passes each one to
 * GetDemandCount, which runs it against the demand class. The three state categories and the model
 * mismatch category share the pool restriction from AddLicensePoolRestriction, while the scope
 * mismatch category negates those pool clauses.
 */
using Valnonex.Common;
using Valnonex.Contracts.LicenseManagement.DataContracts;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using talnerex.LicenseManager.BizLogic.Common.DataContracts;
using talnerex.SPS.DataLayer;

namespace Valnonex.LicenseManager.BizLogic.Helpers
{
    [ExcludeFromCodeCoverage]
    internal class LicenseInventoryAnalyzeHelper
    {
        private readonly Guid GlobalCostCenterID = new Guid("816361e3-13e6-4b44-96a9-fb44c63a8e36");

        public int EntitlementNeedConfirmation { get; set; } = default(int);
        public int EntitlementRejected { get; set; } = default(int);
        public int EntitlementInvalid { get; set; } = default(int);
        public int EntitlementDifferentLicensePool { get; set; } = default(int);
        public int EntitlementDifferentLicenseModel { get; set; } = default(int);

        public Guid EntitlementNeedConfirmationIds { get; set; } 
        public Guid EntitlementRejectedIds { get; set; } 
        public Guid EntitlementInvalidIds { get; set; } 
        public Guid EntitlementDifferentLicensePoolIds { get; set; } 
        public Guid EntitlementDifferentLicenseModelIds { get; set; } 


        /// <summary>
        /// Runs six queries in order: one for the license, then one per category. The info variable
        /// is reassigned to a fresh object from each GetDemandCount call, so no ids carry over
        /// between categories. The invalid count comes from demands in the Default state, and both
        /// mismatch categories only look at demands whose state value is 103.
        /// </summary>
        public LicenseExtendedInfo GetLicenseEntitlementsInfo(Guid LicenseObjectId)
        {
            LicenseInfo lInfo = GetSelectedLicenseInfo(LicenseObjectId);
            LicenseExtendedInfo licenseEntitlementState = new LicenseExtendedInfo();

            AnalysisInfo info = GetDemandCount(GetDemandsExpressionByState(lInfo, LicenseDemandState.Default));
            licenseEntitlementState.EntitlementInvalid = info.Value;
            licenseEntitlementState.EntitlementInvalidIds = info.Ids;

            info = GetDemandCount(GetDemandsExpressionByState(lInfo, LicenseDemandState.NeedConfirmation));
            licenseEntitlementState.EntitlementNeedConfirmation = info.Value;
            licenseEntitlementState.EntitlementNeedConfirmationIds = info.Ids;

            info =GetDemandCount(GetDemandsExpressionByState(lInfo, LicenseDemandState.Rejected));
            licenseEntitlementState.EntitlementRejected = info.Value;
            licenseEntitlementState.EntitlementRejectedIds = info.Ids;

            info =GetDemandCount(GetDemandsWithMismatchingScopeExpression(lInfo));
            licenseEntitlementState.EntitlementDifferentLicensePool = info.Value;
            licenseEntitlementState.EntitlementDifferentLicensePoolIds = info.Ids;

            info =GetDemandCount(GetDemandsWithMismatchingLicenseModelExpression(lInfo));
            licenseEntitlementState.EntitlementDifferentLicenseModel = info.Value;
            licenseEntitlementState.EntitlementDifferentLicenseModelIds = info.Ids;

            return licenseEntitlementState;
        }


        /// <summary>
        /// Pairs a count with the ids it was taken from. Once the id list exists, Value reports the
        /// list's length and ignores anything set earlier. For example, setting Value to 5 and then
        /// reading Ids, which creates an empty list, makes Value return 0.
        /// </summary>
        [ExcludeFromCodeCoverage]
        internal class AnalysisInfo
        {
            int _value = 0;
            List<Guid> _ids;
            public int Value
            {
                get
                {
                    if(_ids != null)
                    {
                        _value = _ids.Count;
                    }
                    return _value;
                }
                set { _value = value; }
            }

            public List<Guid> Ids
            {
                get
                {
                    // Creating the list on first access lets callers add to Ids without a null
                    // check, and it also switches Value over to the list count.
                    if (_ids == null)
                    {
                        _ids = new List<Guid>();
                    }
                    return _ids;
                }
                set { _ids = value; }
            }
        }


        /// <summary>
        /// Loads the object id of each demand matching the expression, aliased as ObjId, and adds
        /// each parsed id to a new AnalysisInfo in row order. With no matching rows the list stays
        /// empty and Value is 0. A repeated row would be counted twice, because the ids go into a
        /// List.
        /// </summary>
        private AnalysisInfo GetDemandCount(StringBuilder sb)
        {
            AnalysisInfo analysisInfo = new AnalysisInfo();

            DataTable demands = FragmentRequestBase.SimpleLoad(SPSDataEngineSchemaReader.ClassGetIDFromName("LCMLicenseDemandClassBase"),
                "[Expression-ObjectID] as ObjId",
                    sb.ToString());

            if (demands.Rows.Count > 0)
            {
                foreach (DataRow row in demands.Rows)
                {
                    analysisInfo.Ids.Add(ConvertHelper.ParseGuid(row["ObjId"]));
                }
            }

            return analysisInfo;
        }

        /// <summary>
        /// Builds the filter for demands in the given state that match the license's software and
        /// license model, then appends the pool clauses.
        /// </summary>
        private StringBuilder GetDemandsExpressionByState(LicenseInfo info, LicenseDemandState state)
        {
            StringBuilder sb = new StringBuilder();
            // A demand qualifies when the license, matched by its Id, has no device restriction
            // relation at all, or when one of its restriction relations points at the demand's
            // target (base.Target). The trailing AND joins the clauses that follow.
            sb.AppendFormat(@"(NOT EXISTS(SUBQUERY([SchemaRelation-SPSAssetClassLicense2LCMDemandEntityClassBase] as r1, r1.id, r1.RestrictedOnDevices = '{0}')) 
								OR EXISTS(SUBQUERY([SchemaRelation-SPSAssetClassLicense2LCMDemandEntityClassBase] as r, r.id,
									r.RestrictedOnDevices = '{0}' AND r.Licenses = base.Target)) ) AND ", info.Id);

            // The software matches either directly or through the software's LicensesValidFrom
            // link.
            sb.AppendFormat("(Software = '{0}' OR Software.LicensesValidFrom.ID = '{0}')", info.Software);
            sb.AppendFormat(" AND LicenseModel = '{0}'", info.LicenseModel);
            // The enum is written as its integer value, because State is compared unquoted.
            sb.AppendFormat(" AND T(LCMLicenseDemandClassState).State = {0}", (int)state);


            AddLicensePoolRestriction(info, sb);
            return sb;
        }

        /// <summary>
        /// Adds nothing when the license has no pool (Guid.Empty), so a license without a pool
        /// counts demands from any location, OU and cost center. Otherwise the demand's location,
        /// OU and cost center must all lie in the pool's usage sets. Location and OU each use the
        /// hierarchy subquery when the matching inheritance flag is set, while cost center has no
        /// inheritance variant.
        /// </summary>
        private void AddLicensePoolRestriction(LicenseInfo info, StringBuilder sb)
        {
            if (info.LicensePool != Guid.Empty)
            {
                // With location inheritance, the demand's location must be a child, in the
                // location parent-child relation, of one of the pool's usage locations.
                if (info.AllowInheritanceByLocation)
                {
                    sb.AppendFormat(string.Format(@" AND T(SPSCommonClassBase).Location IN SUBQUERY([Schema-PC-SPSLocationType-SPSCommonClassBase-Location] AS loc, loc.Child, loc.Parent IN SUBQUERY([SchemaRelation-LCMLicensePoolClassBase2SPSLocationClassBase] as lpr1, lpr1.LicensePools, lpr1.UsageLocations = '{0}'))", info.LicensePool));
                }
                else
                {
                    sb.AppendFormat(string.Format(@" AND T(SPSCommonClassBase).Location IN SUBQUERY([SchemaRelation-LCMLicensePoolClassBase2SPSLocationClassBase] as lpr1, lpr1.LicensePools, lpr1.UsageLocations = '{0}')", info.LicensePool));
                }

                if (info.AllowInheritanceByOu)
                {
                    // Applies the same choice as for location to org units, through the OU
                    // parent-child relation.
                    sb.AppendFormat(string.Format(@" AND T(SPSCommonClassBase).OU IN SUBQUERY([Schema-PC-SPSOrgUnitType-SPSCommonClassBase-OU] AS ou, ou.Child, ou.Parent IN SUBQUERY([SchemaRelation-LCMLicensePoolClassBase2SPSOrgUnitClassBase] as lpr2, lpr2.LicensePools, lpr2.UsageOrgUnits = '{0}'))", info.LicensePool));
                }
                else
                {
                    sb.AppendFormat(string.Format(@" AND T(SPSCommonClassBase).OU IN SUBQUERY([SchemaRelation-LCMLicensePoolClassBase2SPSOrgUnitClassBase] as lpr2, lpr2.LicensePools, lpr2.UsageOrgUnits = '{0}')", info.LicensePool));

                }
                sb.AppendFormat(string.Format(@" AND T(SPSCommonClassBase).CostCenter IN SUBQUERY([SchemaRelation-LCMLicensePoolClassBase2SPSCostCenterClassBase] as lpr, lpr.LicensePools, lpr.UsageCostCenters = '{0}')", info.LicensePool));
                
            }
        }

        /// <summary>
        /// Finds demands with state value 103, the license's software and the same license model
        /// that fall outside the license pool. The three pool conditions are negated and joined
        /// with OR, so a demand counts when its location, OU or cost center lies outside the pool's
        /// usage sets. When the license has no pool, no scope clause is added and every such demand
        /// matches.
        /// </summary>
        private StringBuilder GetDemandsWithMismatchingScopeExpression(LicenseInfo info)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat(@"(NOT EXISTS(SUBQUERY([SchemaRelation-SPSAssetClassLicense2LCMDemandEntityClassBase] as r1, r1.id, r1.RestrictedOnDevices = '{0}')) 
								OR EXISTS(SUBQUERY([SchemaRelation-SPSAssetClassLicense2LCMDemandEntityClassBase] as r, r.id,
									r.RestrictedOnDevices = '{0}' AND r.Licenses = base.Target)) ) AND ", info.Id);

            sb.AppendFormat("(Software = '{0}' OR Software.LicensesValidFrom.ID = '{0}')", info.Software);
            sb.AppendFormat(" AND LicenseModel = '{0}'", info.LicenseModel);
            sb.AppendFormat(" AND T(LCMLicenseDemandClassState).State = {0}", 103);

            if (info.LicensePool != Guid.Empty)
            {
                // The parentheses keep the OR group from binding with the preceding AND clauses.
                sb.Append(" AND (");
                if (info.AllowInheritanceByLocation)
                {
                    sb.AppendFormat(string.Format(@" T(SPSCommonClassBase).Location NOT IN SUBQUERY([Schema-PC-SPSLocationType-SPSCommonClassBase-Location] AS loc, loc.Child, loc.Parent IN SUBQUERY([SchemaRelation-LCMLicensePoolClassBase2SPSLocationClassBase] as lpr1, lpr1.LicensePools, lpr1.UsageLocations = '{0}'))", info.LicensePool));
                }
                else
                {
                    sb.AppendFormat(string.Format(@" T(SPSCommonClassBase).Location NOT IN SUBQUERY([SchemaRelation-LCMLicensePoolClassBase2SPSLocationClassBase] as lpr1, lpr1.LicensePools, lpr1.UsageLocations = '{0}')", info.LicensePool));
                }

                if (info.AllowInheritanceByOu)
                {
                    // The OR prefix, here and on the cost center clause, joins each condition to
                    // the location condition opened above.
                    sb.AppendFormat(string.Format(@" OR T(SPSCommonClassBase).OU NOT IN SUBQUERY([Schema-PC-SPSOrgUnitType-SPSCommonClassBase-OU] AS ou, ou.Child, ou.Parent IN SUBQUERY([SchemaRelation-LCMLicensePoolClassBase2SPSOrgUnitClassBase] as lpr2, lpr2.LicensePools, lpr2.UsageOrgUnits = '{0}'))", info.LicensePool));
                }
                else
                {
                    sb.AppendFormat(string.Format(@" OR T(SPSCommonClassBase).OU NOT IN SUBQUERY([SchemaRelation-LCMLicensePoolClassBase2SPSOrgUnitClassBase] as lpr2, lpr2.LicensePools, lpr2.UsageOrgUnits = '{0}')", info.LicensePool));
                }
                sb.AppendFormat(string.Format(@" OR T(SPSCommonClassBase).CostCenter NOT IN SUBQUERY([SchemaRelation-LCMLicensePoolClassBase2SPSCostCenterClassBase] as lpr, lpr.LicensePools, lpr.UsageCostCenters = '{0}')", info.LicensePool));
                sb.Append(")");
            }

            return sb;

        }

        /// <summary>
        /// Finds demands with state value 103 and the license's software whose license model
        /// differs from the license's. They are restricted to the pool's scope in the same way as
        /// the state categories.
        /// </summary>
        private StringBuilder GetDemandsWithMismatchingLicenseModelExpression(LicenseInfo info)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat(@"(NOT EXISTS(SUBQUERY([SchemaRelation-SPSAssetClassLicense2LCMDemandEntityClassBase] as r1, r1.id, r1.RestrictedOnDevices = '{0}')) 
								OR EXISTS(SUBQUERY([SchemaRelation-SPSAssetClassLicense2LCMDemandEntityClassBase] as r, r.id,
									r.RestrictedOnDevices = '{0}' AND r.Licenses = base.Target)) ) AND ", info.Id);

            sb.AppendFormat("(Software = '{0}' OR Software.LicensesValidFrom.ID = '{0}')", info.Software);
            sb.AppendFormat(" AND LicenseModel <> '{0}'", info.LicenseModel);
            sb.AppendFormat(" AND T(LCMLicenseDemandClassState).State = {0}", 103);
            
            AddLicensePoolRestriction(info, sb);
            return sb;
        }


        /// <summary>
        /// Reads the license row whose object id matches and copies only the id, software, license
        /// model, pool and inheritance flags into a LicenseInfo; the other selected columns are not
        /// read here. Taking Rows[0] assumes a matching license exists, and an empty result throws
        /// IndexOutOfRangeException.
        /// </summary>
        private LicenseInfo GetSelectedLicenseInfo(Guid licenseObjectID)
        {
            var dt = FragmentRequestBase.SimpleLoad(talnerex.SPS.DataLayer.SPSDataEngineSchemaReader.ClassGetIDFromName("SPSAssetClassLicense"),
                @"ID, Type, Software, LicenseModel, LicensePool,
                            LicensePool.FullHierarchyLocation as AllowInheritanceByLocation, LicensePool.FullHierarchyOU as AllowInheritanceByOrgUnit, 
				            Software.Manufacturer as  SoftwareManufacturer, Software.Name as SoftwareName, Software.Version as SoftwareVersion,  
							Software.T(SPSCommonClassBase).OU as TenantId,
                            T(SPSAssetClassLicenseState).CountInfinite as CountInfinite, T(SPSAssetClassLicenseState).[Count] as [Count], T(SPSAssetClassLicenseState).FreeCount as FreeCount, PurchasedCountInfinite, PurchasedCount, Availability,
							case when EXISTS(SUBQUERY(SPSAssetClassLicenseExclusiveUsage as r, r.id, r.[Expression-ObjectID] = base.[Expression-ObjectID])) then 1 else 0 end as ExclusiveUsage,
							case when EXISTS(SUBQUERY([SchemaRelation-SPSAssetClassLicense2LCMDemandEntityClassBase] as r1, r1.id, r1.RestrictedOnDevices = base.id)) then 1 else 0 end as RestrictedOnDevices",
                string.Format(@"[Expression-ObjectID] = '{0}'", licenseObjectID)).Rows[0];


            LicenseInfo info = new LicenseInfo();
            // Id is the license's own id, which the device restriction subqueries use, while
            // ObjectId keeps the id that was passed in for the lookup.
            info.Id = ConvertHelper.ParseGuid(dt["Id"]);
            info.ObjectId = licenseObjectID;
            // Missing references become Guid.Empty, and an empty LicensePool makes the expression
            // builders skip every pool clause.
            info.Software = ConvertHelper.ParseGuid(dt["Software"], Guid.Empty);
            info.LicenseModel = ConvertHelper.ParseGuid(dt["LicenseModel"], Guid.Empty);
            info.LicensePool = ConvertHelper.ParseGuid(dt["LicensePool"], Guid.Empty);
            // The flags come from the pool's FullHierarchyLocation and FullHierarchyOU columns.
            // They default to false, which selects the direct-assignment subqueries.
            info.AllowInheritanceByLocation = ConvertHelper.ParseBool(dt["AllowInheritanceByLocation"], false);
            info.AllowInheritanceByOu = ConvertHelper.ParseBool(dt["AllowInheritanceByOrgUnit"], false);


            return info;

        }

    }
}
