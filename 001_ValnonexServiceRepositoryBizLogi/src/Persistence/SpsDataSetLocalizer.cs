/*
 * Reads and writes per-culture localizations kept in a companion table, named after each data
 * table with a "-CI" suffix, whose rows carry Owner, LCID and the localized fields. Reads return
 * only the cultures listed in the global configuration's SupportedCultures, which is resolved once
 * from ServiceLocator when the object is built. Writes update the row for an owner and culture, or
 * add one if it is missing; changes stay in the shared DataSet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valnonex.Common;
using Valnonex.Common.DomainModel;
using Valnonex.Hosting.Contracts.DependencyResolver;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.ServiceRepository.Contracts.Settings;

namespace Valnonex.ServiceRepository.BizLogic.Persistence
{
    public class SpsDataSetLocalizer
    {
        private DataSet _data;
        private IGlobalConfiguration _globalConfiguration;

        public SpsDataSetLocalizer(DataSet data)
        {
            _data = data;
            _globalConfiguration = ServiceLocator.Current.GetInstance<IGlobalConfiguration>();
        }

        public IEnumerable<ResourceLocalization<T>> GetLocalizations<T>(string table) where T : class, new()
        {
            // Uses the Id of the table's first row as the owner, so the table must hold at least
            // one row, or Rows[0] throws.
            var id = (Guid)_data.Tables[table].Rows[0]["Id"];
            return GetFragmentLocalizations<T>(table, id);
        }

        public IEnumerable<ResourceLocalization<T>> GetFragmentLocalizations<T>(string fragmentTable, Guid id) where T : class, new()
        {
            // DataTable.Select filters the rows at once, but each row is projected into a
            // ResourceLocalization only when the result is enumerated.
            return _data.Tables[GetLocalizationTable(fragmentTable)]
                .Select(String.Format("Owner = '{0}' AND {1}", id, AsqlHelper.BuildInCondition<int>("LCID", _globalConfiguration.SupportedCultures)))
                .Cast<DataRow>().Select(localizedRow => new ResourceLocalization<T>
                {
                    Culture = (int)localizedRow["LCID"],
                    Localization = localizedRow.ProjectedAs<T>()
                });
        }

        public void SetLocalization<T>(string table, ResourceLocalization<T> resourceLocalization) where T : class, new()
        {
            var id = (Guid)_data.Tables[table].Rows[0]["Id"];
            SetFragmentLocalization(table, id, resourceLocalization);
        }

        public void SetFragmentLocalization<T>(string fragmentTable, Guid owner, ResourceLocalization<T> resourceLocalization) where T : class, new()
        {
            var localization = _data.Tables[GetLocalizationTable(fragmentTable)].Select(String.Format("Owner = '{0}' And LCID = {1}", owner, resourceLocalization.Culture)).FirstOrDefault();
            // When no row exists yet for this owner and culture (for example culture 1033), a new
            // row with a fresh Id is added before the values are projected into it.
            if (localization == null)
            {
                localization = _data.Tables[GetLocalizationTable(fragmentTable)].NewRow();
                localization["Id"] = Guid.NewGuid();
                localization["Owner"] = owner;
                localization["LCID"] = resourceLocalization.Culture;
                _data.Tables[GetLocalizationTable(fragmentTable)].Rows.Add(localization);
            }
            resourceLocalization.Localization.ProjectedAs<DataRow>(localization);
        }

        /// <summary>
        /// For example, "PickupGroup" maps to "PickupGroup-CI".
        /// </summary>
        private static string GetLocalizationTable(string pickupGroupTable)
        {
            return String.Format("{0}-CI", pickupGroupTable);
        }
    }
}
