// Stand-in for the application platform: the legacy licence-management engine: SoftwareManager (its work is not here; each step is recorded).
using talnerex.LicenseManager.BizLogic;
namespace talnerex.LicenseManager.BizLogic.Components.Software
{
    public class SoftwareManager
    {
        public static SoftwareManager Instance { get; } = new SoftwareManager();

        public void StartPostProcessDeletedSoftware() => EngineCalls.Record("SoftwareManager.StartPostProcessDeletedSoftware");

        public void ResetDemands(System.Guid[] softwareObjIds, bool manualOnly) => EngineCalls.Record("SoftwareManager.ResetDemands(" + softwareObjIds.Length + "," + manualOnly + ")");

        public void SetBaseline(System.Guid[] softwareObjIds, System.Guid userId) => EngineCalls.Record("SoftwareManager.SetBaseline(" + softwareObjIds.Length + ")");

        public void ApplyTemplate(Common.DataContracts.SoftwareChanges changes) => EngineCalls.Record("SoftwareManager.ApplyTemplate(" + changes.Attributes.Count + ")");

        /// <summary>
        /// The attributes (Name, Version, PID, ProductFamily, ProductGroup, LicenseModel; Manufacturer against the template's Publisher)
        /// in which the software (SPSSoftwareClassBase) differs from the catalogue template (LISSoftwareProductClassBase), with the template's values.
        /// </summary>
        public Common.DataContracts.SoftwareChanges GetDifferencesFromTemplate(System.Guid softwareObjId, System.Guid templateObjId)
        {
            var changes = new Common.DataContracts.SoftwareChanges { SoftwareObjectId = softwareObjId };
            var pairs = new[] { "Name", "Version", "PID", "ProductFamily", "ProductGroup", "LicenseModel", "Manufacturer:Publisher" };
            System.Data.DataRow Row(string table, System.Guid id)
            {
                if (!Stubs.Data.SqlDb.TableExists(table)) return null;
                var rows = Stubs.Data.SqlDb.Query("SELECT * FROM " + Stubs.Data.Asql.Quote(table) + " WHERE [Expression-ObjectID] = @id", new System.Collections.Generic.Dictionary<string, object> { { "@id", id } }).Rows;
                return rows.Count == 0 ? null : rows[0];
            }
            System.Data.DataRow software = Row("SPSSoftwareClassBase", softwareObjId), template = Row("LISSoftwareProductClassBase", templateObjId);
            if (software == null || template == null) return changes;
            foreach (string pair in pairs)
            {
                string own = pair.Split(':')[0], theirs = pair.Contains(":") ? pair.Split(':')[1] : own;
                if (!software.Table.Columns.Contains(own) || !template.Table.Columns.Contains(theirs)) continue;
                if (!Equals(System.Convert.ToString(software[own]), System.Convert.ToString(template[theirs]))) changes.Attributes[own] = template[theirs] is System.DBNull ? null : template[theirs];
            }
            return changes;
        }

        public void ApplyChanges(System.Guid softwareObjId) => EngineCalls.Record("SoftwareManager.ApplyChanges");

        public void ApplyLicenseModelChanges(System.Guid licenseModelObjId, bool isReinitRequired) => EngineCalls.Record("SoftwareManager.ApplyLicenseModelChanges(" + isReinitRequired + ")");

        public void NormalizationCustomSoftwareProduct(System.Guid softwareObjId) => EngineCalls.Record("SoftwareManager.NormalizationCustomSoftwareProduct");
    }
}
