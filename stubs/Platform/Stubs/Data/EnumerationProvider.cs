// Stand-in for the application platform: the pickup reader over the in-process database.
using System.Data;
using Valnonex.Persistence.Contracts;

namespace Stubs.Data
{
    public class EnumerationProvider : IEnumerationProvider
    {
        private readonly IDbProvider _dbProvider;

        public EnumerationProvider(IDbProvider dbProvider)
        {
            _dbProvider = dbProvider;
        }

        public DataTable GetEnumeration(string pickupName) => GetEnumeration(pickupName, false);

        public DataTable GetEnumeration(string pickupName, bool unsecure) =>
            unsecure ? _dbProvider.GetUnsecureData(pickupName, null, (string)null) : _dbProvider.GetData(pickupName, null, (string)null);

        public DataTable GetEnumeration(string pickupName, bool? independent)
        {
            DataTable table = GetEnumeration(pickupName);
            if (independent == null || table == null || !table.Columns.Contains("Independent")) return table;
            DataTable result = table.Clone();
            foreach (DataRow row in table.Rows)
                if (row["Independent"] != System.DBNull.Value && System.Convert.ToBoolean(row["Independent"]) == independent.Value) result.ImportRow(row);
            return result;
        }
    }
}
