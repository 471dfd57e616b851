// Stand-in for the application platform: the legacy licence-management engine's catalogue (LIS) exchange: packages of the user data (unclassified fingerprints) as CSV.
using System;
using System.Data;
using System.IO;
using System.Linq;
using talnerex.LicenseManager.LIS.Common.DataContracts;
using talnerex.LicenseManager.LIS.Common.Package;

namespace talnerex.LicenseManager.BizLogic.Components
{
    public class LisTransfer
    {
        public static LisTransfer Instance { get; } = new LisTransfer();

        /// <summary>
        /// Writes the fingerprints not assigned to a software (SPSApplicationClassBase.Software empty) to
        /// ApplicationBasePath/LisTransfer/&lt;id&gt;.csv when the context asks for fingerprints; empty when none.
        /// </summary>
        public PackageInfo GeneratePackage(UserDataContext context)
        {
            string folder = Path.Combine(Stubs.StubSettings.Get("ApplicationBasePath", Path.GetTempPath()), "LisTransfer");
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, context.Id.ToString("N") + ".csv");
            DataTable rows = context.SendFingerptints && Stubs.Data.SqlDb.TableExists("SPSApplicationClassBase")
                ? Stubs.Data.SqlDb.Query("SELECT [Expression-ObjectID] AS ObjectID, Name FROM SPSApplicationClassBase WHERE Software IS NULL", null)
                : new DataTable();
            File.WriteAllLines(file, new[] { "ObjectID;Name" }.Concat(rows.Rows.Cast<DataRow>().Select(r => r[0] + ";" + r[1])));
            return new PackageInfo { FilePath = file, IsEmpty = rows.Rows.Count == 0 };
        }
    }
}
