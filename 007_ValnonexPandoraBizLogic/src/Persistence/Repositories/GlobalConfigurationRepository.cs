/*
 * Reads and writes the localization lists kept on the global configuration object, and counts the
 * rows of any class table. Reads return an empty string when the table, its row or the value is
 * missing.
 */
using System;
using System.Data;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence
{
    /// <summary>
    /// The localization settings of the global configuration object (class
    /// SPSGlobalConfigurationClassLocalization: LocalizationBlackList, LocalizationClassesList).
    /// </summary>
    public class GlobalConfigurationRepository : RepositoryBase, IGlobalConfigurationRepository
    {
        private const string LocalizationClass = "SPSGlobalConfigurationClassLocalization";

        public GlobalConfigurationRepository(IDbProvider dbProvider) : base(dbProvider)
        {
        }

        public string GetLocalizationBlackList() => Read("LocalizationBlackList");

        public string GetLocalizationClassesList() => Read("LocalizationClassesList");

        public void SetLocalizationClassesList(string classesList)
        {
            // With no row yet, one is inserted and attached to the SPSGlobalConfigurationType row
            // picked by LIMIT 1. Otherwise the UPDATE sets the list on every row of the class.
            if (Convert.ToInt32(Sql($"SELECT COUNT(1) FROM {LocalizationClass}").Rows[0][0]) == 0)
                Sql($"INSERT INTO {LocalizationClass} (ID, [Expression-ObjectID], LocalizationClassesList) VALUES (@id, (SELECT ID FROM SPSGlobalConfigurationType LIMIT 1), @list)",
                    ("@id", Guid.NewGuid()), ("@list", classesList));
            else
                Sql($"UPDATE {LocalizationClass} SET LocalizationClassesList = @list", ("@list", classesList));
        }

        /// <summary>
        /// Returns 0 instead of querying when the class has no table.
        /// </summary>
        public int GetRecordCount(string className) =>
            Stubs.Data.SqlDb.TableExists(className) ? Convert.ToInt32(Sql($"SELECT COUNT(1) FROM [{className}]").Rows[0][0]) : 0;

        private string Read(string column)
        {
            if (!Stubs.Data.SqlDb.TableExists(LocalizationClass)) return "";
            // Only one row is read, and the column name is inserted into the SQL.
            DataTable table = Sql($"SELECT {column} FROM {LocalizationClass} LIMIT 1");
            return table.Rows.Count == 0 || table.Rows[0].IsNull(column) ? "" : (string)table.Rows[0][column];
        }
    }
}
