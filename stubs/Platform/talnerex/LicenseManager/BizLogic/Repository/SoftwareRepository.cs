// Stand-in for the application platform: the legacy licence-management engine's software reads.
using System;
using System.Data;
using talnerex.LicenseManager.BizLogic.Common.DataContracts;
using talnerex.SPS.DataLayer;

namespace talnerex.LicenseManager.BizLogic.Repository
{
    public static class SoftwareRepository
    {
        /// <summary>The first software (class SPSSoftwareClassBase) matching the condition, with the given columns read; null when none.</summary>
        public static Software GetSingleSoftwareOrDefault(string columns, string where)
        {
            DataTable table = FragmentRequestBase.SimpleLoad(SPSDataEngineSchemaReader.ClassGetIDFromName("SPSSoftwareClassBase"), columns, where);
            if (table.Rows.Count == 0) return null;
            DataRow row = table.Rows[0];
            T Read<T>(string column) => table.Columns.Contains(column) ? Stubs.Data.ValueConvert.To<T>(row[column]) : default(T);
            return new Software
            {
                Id = Read<Guid>("Id"),
                ObjectId = Read<Guid>("ObjectId"),
                Name = Read<string>("Name"),
                Manufacturer = Read<string>("Manufacturer"),
                AssignedCount = Read<int>("AssignedCount"),
                DemandCount = Read<int>("DemandCount"),
            };
        }
    }
}
