/*
 * Changes the classification of fingerprint objects in bulk. Each public method calls Update with
 * the same two columns, Software and IgnoreReason, plus a values expression. Update then runs one
 * UPDATE on SPSApplicationClassBase, limited to the given object IDs by an IN condition on
 * [Expression-ObjectID].
 */
namespace Valnonex.LicenseManager.BizLogic
{
    using System;
    using talnerex.LicenseManager.BizLogic.Common.ServiceContracts;
    using talnerex.LicenseManager.BizLogic.Components;
    using talnerex.SPS.DataLayer.Command;

    /// <summary>
    /// Classifies fingerprints (applications found in the inventory): assigns them to a software,
    /// resets them to unclassified or ignores them with a reason.
    /// </summary>
    public class FingerprintService : IFingerprint
    {
        public void AssignFingerprints(Guid[] fingerprintIds, Guid softwareObjId)
            => Update(fingerprintIds, "Software, IgnoreReason", "@software AS Software, 0 AS IgnoreReason", softwareObjId, 0);

        public void ResetFingerprints(Guid[] fingerprintIds)
            => Update(fingerprintIds, "Software, IgnoreReason", "NULL AS Software, 0 AS IgnoreReason", null, 0);

        /// <summary>
        /// Example: IgnoreFingerprints(ids, 3) sets Software to NULL and IgnoreReason to 3 for
        /// every listed fingerprint.
        /// </summary>
        public void IgnoreFingerprints(Guid[] fingerprintIds, int reason)
            => Update(fingerprintIds, "Software, IgnoreReason", "NULL AS Software, @reason AS IgnoreReason", null, reason);

        private static void Update(Guid[] fingerprintIds, string attributes, string values, Guid? software, int reason)
        {
            var command = new UpdateQueryCommand("SPSApplicationClassBase", attributes, values, DataLayerHelper.BuildInCondition("[Expression-ObjectID]", fingerprintIds));
            // Both parameters are added on every call, even when the values expression names only
            // one of them or neither.
            command.AsqlParameters.Add("@software", software);
            command.AsqlParameters.Add("@reason", reason);
            DataLayerHelper.ExecuteCommand(command);
        }
    }
}
