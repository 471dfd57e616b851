namespace Valnonex.LicenseManager.BizLogic
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Valnonex.Contracts.LicenseManagement.ServiceContracts;
    using talnerex.LicenseManager.BizLogic.Components;
    using talnerex.SPS.DataLayer.Command;
    using talnerex.LicenseManager.BizLogic.Common.DataContracts;
    using Valnonex.Common;
    using talnerex.SPS.DataLayer.DataReader;

    /// <summary>
    /// Software of the licence management. A tenant's copy of a global software points at it
    /// (GlobalSoftware) and belongs to the tenant's organisational unit (OU).
    /// </summary>
    public class SoftwareService : ISoftware
    {
        private static talnerex.LicenseManager.BizLogic.Components.Software.SoftwareManager Manager => talnerex.LicenseManager.BizLogic.Components.Software.SoftwareManager.Instance;

        /// <summary>The demands are counted anew when the model's count formula or its class changed.</summary>
        public bool IsLicenseModelReinitRequired(ObjectChanges changes)
            => changes.Classes.TryGetValue("LCMLicenseModelClassBase", out ClassChanges model)
               && (model.Changes.ContainsKey("CountExpression") || model.Changes.ContainsKey("LicenseModelClass"));

        public void ApplyLicenseModelChanges(ObjectChanges changes, bool isReinitRequired) => Manager.ApplyLicenseModelChanges(changes.ObjectID, isReinitRequired);

        public Task ApplyChangesAsync(ObjectChanges changes) => Task.Run(() => Manager.ApplyChanges(changes.ObjectID));

        public Task StartPostProcessDeletedSoftwareAsync() => Task.Run(() => Manager.StartPostProcessDeletedSoftware());

        public Task NormalizationCustomSoftwareProductAsync(Guid softwareObjId) => Task.Run(() => Manager.NormalizationCustomSoftwareProduct(softwareObjId));

        /// <summary>Sets the confirmation mode (AutomaticApproval); the engine resets the manual demands when asked.</summary>
        public void SetApprovalMode(Guid[] softwareObjIds, SoftwareApprovalType confirmationMode, bool resetExistingManualDemands)
        {
            Update(softwareObjIds, "AutomaticApproval", (int)confirmationMode);
            if (resetExistingManualDemands)
                Manager.ResetDemands(softwareObjIds, true);
        }

        public void SetBaseline(Guid[] softwareObjIds, Guid userId) => Manager.SetBaseline(softwareObjIds, userId);

        /// <summary>Sets the licence model; the engine resets the demands when asked.</summary>
        public void SetLicenseModel(Guid[] softwareObjIds, Guid licenseModelId, bool resetExistingDemands)
        {
            Update(softwareObjIds, "LicenseModel", licenseModelId);
            if (resetExistingDemands)
                Manager.ResetDemands(softwareObjIds, false);
        }

        public void SetLicenseProvider(Guid[] softwareObjIds, Guid licenseProviderId) => Update(softwareObjIds, "LicenseProvider", licenseProviderId);

        public void SetReportingMode(Guid[] softwareObjIds, bool enableReporting) => Update(softwareObjIds, "ToLicense", enableReporting);

        public void SetLisAutoSync(Guid[] softwareObjIds, bool lisAutoSync) => Update(softwareObjIds, "LISAutoSync", lisAutoSync);

        public void SetLisState(Guid[] softwareObjIds, LisState state) => Update(softwareObjIds, "LISState", (int)state);

        /// <summary>Resets the given fingerprints of the software to unclassified.</summary>
        public void UnassignFingerprints(Guid softwareObjId, AssignFingerprintsInfo assignFingerprintsInfo)
        {
            var command = new UpdateQueryCommand("SPSApplicationClassBase", "Software", "NULL AS Software",
                DataLayerHelper.BuildInCondition("[Expression-ObjectID]", assignFingerprintsInfo.FingerprintIds) + " AND Software = @software");
            command.AsqlParameters.Add("@software", softwareObjId);
            DataLayerHelper.ExecuteCommand(command);
        }

        /// <summary>Unlinks the software from its catalogue template (its catalogue state becomes unused).</summary>
        public void DisconnectSoftwareFromLISTemplate(Guid templateId, Guid softwareObjId, bool isCustom)
        {
            Update(new[] { softwareObjId }, "Template", null);
            Update(new[] { softwareObjId }, "LISState", (int)LisState.Unused);
        }

        public void ApplyTemplateToSoftware(SoftwareChanges changes) => Manager.ApplyTemplate(changes);

        public SoftwareChanges GetAllDifferencesFromTemplate(Guid softwareObjId, Guid templateObjId) => Manager.GetDifferencesFromTemplate(softwareObjId, templateObjId);

        /// <summary>True when a software of the tenant already uses the template.</summary>
        public bool IsTemplateRelatedToRelevantSoftware(Guid templateId, Guid companyCode)
            => talnerex.SPS.DataLayer.FragmentRequestBase.SimpleLoad(
                   talnerex.SPS.DataLayer.SPSDataEngineSchemaReader.ClassGetIDFromName("SPSSoftwareClassBase"), "ID",
                   $"Template = '{templateId}' AND T(SPSCommonClassBase).OU = '{companyCode}'").Rows.Count > 0;

        /// <summary>The template's rows of the multi-fragment class with the given IDs: row ID -> column values, under the class name.</summary>
        public Dictionary<string, Dictionary<Guid, Dictionary<string, object>>> PrepareDifferenesFromTemplateForMultiFragments(string className, Guid[] fragmentIds)
        {
            var rows = new Dictionary<Guid, Dictionary<string, object>>();
            var table = talnerex.SPS.DataLayer.FragmentRequestBase.SimpleLoad(className, "*", DataLayerHelper.BuildInCondition("ID", fragmentIds));
            foreach (System.Data.DataRow row in table.Rows)
                rows[ConvertHelper.ParseGuid(row["ID"], Guid.Empty)] = table.Columns.Cast<System.Data.DataColumn>().ToDictionary(c => c.ColumnName, c => row[c]);
            return new Dictionary<string, Dictionary<Guid, Dictionary<string, object>>> { { className, rows } };
        }

        private static void Update(Guid[] softwareObjIds, string column, object value)
        {
            var command = new UpdateQueryCommand("SPSSoftwareClassBase", column, "@value AS " + column, DataLayerHelper.BuildInCondition("[Expression-ObjectID]", softwareObjIds));
            command.AsqlParameters.Add("@value", value);
            DataLayerHelper.ExecuteCommand(command);
        }


        /// <summary>The global software of a tenant copy; a software without one is global itself.</summary>
        public Guid GetGlobalSoftware(Guid softwareObjId)
        {
            Guid global = ConvertHelper.ParseGuid(ObjectReader.GetValue("SPSSoftwareType", softwareObjId, "RelatedSPSSoftwareClassBase.GlobalSoftware"), Guid.Empty);
            return global == Guid.Empty ? softwareObjId : global;
        }

        /// <summary>The tenant's copy of the global software; the global software when the tenant has none.</summary>
        public Guid GetTenantSoftware(Guid globalSoftwareObjId, Guid orgUnit)
        {
            var rows = talnerex.SPS.DataLayer.FragmentRequestBase.SimpleLoad(
                talnerex.SPS.DataLayer.SPSDataEngineSchemaReader.ClassGetIDFromName("SPSSoftwareClassBase"),
                "[Expression-ObjectID] AS ObjectId",
                $"GlobalSoftware = '{globalSoftwareObjId}' AND T(SPSCommonClassBase).OU = '{orgUnit}'").Rows;
            return rows.Count == 0 ? globalSoftwareObjId : ConvertHelper.ParseGuid(rows[0]["ObjectId"], globalSoftwareObjId);
        }
    }
}
