/*
 * Implements ILicense in two ways. Change, transfer, lease and model calls are forwarded to the
 * LicenseManager singleton, aliased as LegacyLicenseManager. Assignment counts, hierarchies, usage
 * and the tenant lookup read the database directly, through SqlDb queries or
 * FragmentRequestBase.SimpleLoad. Where a table or row is missing, these reads return zeros, an
 * empty collection, a default object or the input unit.
 */
namespace Valnonex.LicenseManager.BizLogic
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using Valnonex.Common;
    using Valnonex.Contracts.LicenseManagement.DataContracts;
    using talnerex.LicenseManager.BizLogic.Common.DataContracts;
    using talnerex.LicenseManager.BizLogic.Components;
    using talnerex.SPS.DataLayer;
    using LegacyLicenseManager = talnerex.LicenseManager.BizLogic.Components.License.LicenseManager;

    /// <summary>
    /// Licences of the licence management. Reads come from the licence classes (SPSAssetClassLicense,
    /// SPSAssetClassLicenseBaseLicense, LCMLicenseDemandClassLicenseAssignment); recalculations,
    /// transfers and leases are handed to the licence-management engine.
    /// </summary>
    public class LicenseService : ILicense
    {
        /// <summary>
        /// Only changes.ObjectID is forwarded; the manager works from the object ID and the reinit
        /// flag.
        /// </summary>
        public void ApplyChanges(ObjectChanges changes, bool isReinitRequired) => LegacyLicenseManager.Instance.ApplyChanges(changes.ObjectID, isReinitRequired);

        /// <summary>
        /// Wraps the synchronous ApplyChanges in Task.Run, so the work runs on the thread pool and
        /// any exception surfaces through the returned Task.
        /// </summary>
        public System.Threading.Tasks.Task ApplyChangesAsync(ObjectChanges changes, bool isReinitRequired) => System.Threading.Tasks.Task.Run(() => ApplyChanges(changes, isReinitRequired));

        public void ApplyLicensePoolChanges(ObjectChanges changes) => LegacyLicenseManager.Instance.ApplyLicensePoolChanges(changes.ObjectID);

        public void StartPostProcessDeletedLicense() => LegacyLicenseManager.Instance.StartPostProcessDeletedLicenses();

        public void EndOfMaintenanceLicense(Guid licenseObjId, EndOfMaintenanceLicenseInfo info) => LegacyLicenseManager.Instance.EndOfMaintenanceLicense(licenseObjId);

        public void SetLicenseModel(Guid[] licenseObjIds, Guid licenseModelId) => LegacyLicenseManager.Instance.SetLicenseModel(licenseObjIds, licenseModelId);

        public void TransferLicenses(Guid[] licenseObjIds, TransferLicenseInfo info) => LegacyLicenseManager.Instance.TransferLicenses(licenseObjIds, info.LicensePool);

        /// <summary>
        /// When info.Usage is null, Guid.Empty is passed as the pool.
        /// </summary>
        public void LeaseLicenses(Guid[] licenseObjIds, ProvideLicenseInfo info) => LegacyLicenseManager.Instance.LeaseLicenses(licenseObjIds, info.Usage?.LicensePool ?? Guid.Empty);

        /// <summary>The number of demands a licence is assigned to and the sum of their assigned counts.</summary>
        public void GetAssignmentsCount(Guid licenseId, out int demandCount, out int usageCount)
        {
            // Both outputs start at 0, so the early return below still leaves defined values.
            demandCount = 0;
            usageCount = 0;
            if (!Stubs.Data.SqlDb.TableExists("LCMLicenseDemandClassLicenseAssignment"))
                return;
            // An aggregate with no GROUP BY returns one row even when nothing matches, and IFNULL
            // turns the empty SUM into 0. Example: two assignments with Count 3 and 5 give
            // demandCount 2 and usageCount 8; no assignments give 0 and 0.
            DataRow row = Stubs.Data.SqlDb.Query(
                "SELECT COUNT(*) AS Demands, IFNULL(SUM([Count]), 0) AS Used FROM LCMLicenseDemandClassLicenseAssignment WHERE AssignedLicense = @license",
                new Dictionary<string, object> { { "@license", licenseId } }).Rows[0];
            demandCount = Convert.ToInt32(row["Demands"]);
            usageCount = Convert.ToInt32(row["Used"]);
        }

        /// <summary>The base licences the licence (fragment ID) upgrades.</summary>
        public LicenseUpdateInfoCollection GetBaseLicenseHierarchy(Guid licenseId, bool recursive) => Hierarchy(licenseId, "base.ID", "BaseLicense");

        /// <summary>The upgrades of the licence (fragment ID).</summary>
        public LicenseUpdateInfoCollection GetUpgradeLicenseHierarchy(Guid licenseId, bool recursive) => Hierarchy(licenseId, "BaseLicense", "base.ID");

        /// <summary>The pool, validity and release state of a licence object.</summary>
        public LicenseTargetUsage GetLicenseUsage(Guid licenseObjId)
        {
            // Loads the pool and usage dates of the license whose object ID matches, from the
            // class whose ID is DataLayerHelper.SPSAssetClassLicenseId.
            DataTable table = FragmentRequestBase.SimpleLoad(DataLayerHelper.SPSAssetClassLicenseId, "LicensePool, UsageValidFrom, UsageValidUntil",
                $"[Expression-ObjectID] = '{licenseObjId}'");
            // No matching license yields a default LicenseTargetUsage rather than null.
            if (table.Rows.Count == 0)
                return new LicenseTargetUsage();
            DataRow row = table.Rows[0];
            // ParseGuid is given Guid.Empty as its fallback for the pool. A cast with as DateTime?
            // yields null for a database null, so missing dates stay null.
            return new LicenseTargetUsage(ConvertHelper.ParseGuid(row["LicensePool"], Guid.Empty))
            {
                FromDate = row["UsageValidFrom"] as DateTime?,
                ToDate = row["UsageValidUntil"] as DateTime?,
            };
        }

        /// <summary>The tenant (organisational unit with IsTenant) the unit belongs to, itself included; the unit when none.</summary>
        public Guid GetTenantOrganizationalUnit(Guid orgUnit)
        {
            // Walks up the Parent chain from orgUnit and returns the first unit whose IsTenant is
            // true. Example: unit A, not a tenant, whose parent B is a tenant, gives B. If the
            // chain ends, a unit is missing or 50 steps pass, orgUnit itself is returned.
            Guid current = orgUnit;
            // The cap of 50 levels ends the loop even on a Parent cycle or a very deep tree.
            for (int depth = 0; current != Guid.Empty && depth < 50; depth++)
            {
                DataTable table = FragmentRequestBase.SimpleLoad(SPSDataEngineSchemaReader.ClassGetIDFromName("SPSOrgUnitClassBase"), "IsTenant, Parent", $"[Expression-ObjectID] = '{current}'");
                if (table.Rows.Count == 0)
                    break;
                if (ConvertHelper.ParseBool(table.Rows[0]["IsTenant"], false))
                    return current;
                // A Parent that ParseGuid turns into Guid.Empty ends the loop at the next
                // condition check.
                current = ConvertHelper.ParseGuid(table.Rows[0]["Parent"], Guid.Empty);
            }

            return orgUnit;
        }

        private static LicenseUpdateInfoCollection Hierarchy(Guid licenseId, string fromColumn, string toColumn)
        {
            var result = new LicenseUpdateInfoCollection();
            // Without the base license table, the result is an empty collection.
            if (!Stubs.Data.SqlDb.TableExists("SPSAssetClassLicenseBaseLicense"))
                return result;
            // The class name is built from two string pieces that together read
            // SPSAssetClassLicense.
            DataTable table = Stubs.Data.SqlDb.Query(
                $"SELECT assoc.ID AS Assignment, {toColumn.Replace("base.", "lic.")} AS License FROM SPSAssetClassLicenseBaseLicense assoc JOIN SPSAssetClass" +
                $"License lic ON lic.[Expression-ObjectID] = assoc.[Expression-ObjectID] WHERE {fromColumn.Replace("base.", "lic.")} = @license",
                new Dictionary<string, object> { { "@license", licenseId } });
            foreach (DataRow row in table.Rows)
                result.Add(new LicenseUpdateInfo { AssigmentId = (Guid)row["Assignment"], License = { Id = (Guid)row["License"] } });
            return result;
        }
    }
}
