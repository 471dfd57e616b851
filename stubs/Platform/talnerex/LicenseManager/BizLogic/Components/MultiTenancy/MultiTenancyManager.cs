// Stand-in for the application platform: the legacy licence-management engine's tenancy data (its work is not here; each step is recorded).
namespace talnerex.LicenseManager.BizLogic.Components.MultiTenancy
{
    public class MultiTenancyManager
    {
        public static MultiTenancyManager Instance { get; } = new MultiTenancyManager();

        /// <summary>Brings the tenant copies of global software and licence models up to date.</summary>
        public void UpdateTenantData() => EngineCalls.Record("MultiTenancyManager.UpdateTenantData");

        /// <summary>The tenant (organisational unit with IsTenant) the unit belongs to, itself included; the unit when none.</summary>
        public System.Guid GetTenantOrganizationalUnit(System.Guid orgUnit)
        {
            System.Guid current = orgUnit;
            for (int depth = 0; current != System.Guid.Empty && depth < 50; depth++)
            {
                var table = talnerex.SPS.DataLayer.FragmentRequestBase.SimpleLoad(talnerex.SPS.DataLayer.SPSDataEngineSchemaReader.ClassGetIDFromName("SPSOrgUnitClassBase"), "IsTenant, Parent", $"[Expression-ObjectID] = '{current}'");
                if (table.Rows.Count == 0) break;
                if (Stubs.Data.ValueConvert.To<bool>(table.Rows[0]["IsTenant"])) return current;
                current = Stubs.Data.ValueConvert.To<System.Guid>(table.Rows[0]["Parent"]);
            }
            return orgUnit;
        }
    }
}
