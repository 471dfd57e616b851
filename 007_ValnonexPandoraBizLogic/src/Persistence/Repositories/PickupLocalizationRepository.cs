/*
 * Collects the DisplayString values of every table whose name contains "Pickup" as localization
 * items, each with its stored translations, and writes edited translations back. Candidate tables
 * come from the database catalogue and are kept only if they are not black-listed and have both ID
 * and DisplayString columns. Each table's translations are read once and then matched to its rows
 * by ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valnonex.Pandora.Contracts.Internationalization;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence
{
    /// <summary>
    /// The values of the pickup tables (tables named "...Pickup...", with ID and DisplayString):
    /// DisplayString is the original text, the translations are in the table's "-CI" table.
    /// </summary>
    public class PickupLocalizationRepository : RepositoryBase, IPickupLocalizationRepository
    {
        private const string DisplayString = "DisplayString";

        public PickupLocalizationRepository(IDbProvider dbProvider) : base(dbProvider)
        {
        }

        public IEnumerable<LocalizationItemPickup> GetPickupsLocalizableData(HashSet<string> blackList)
        {
            // Names ending in -CI are excluded so translation tables are not taken as pickups
            // themselves. A null black list excludes nothing, and the table names come back
            // sorted.
            var pickups = Sql("SELECT name FROM sqlite_master WHERE type = 'table' AND name LIKE '%Pickup%' AND name NOT LIKE '%-CI' ORDER BY name").Rows
                .Cast<DataRow>().Select(r => (string)r["name"])
                .Where(p => (blackList == null || !blackList.Contains(p)) && Stubs.Data.SqlDb.Columns(p).IsSupersetOf(new[] { "ID", DisplayString }));
            var items = new List<LocalizationItemPickup>();
            foreach (var pickup in pickups)
            {
                // Read once per table so that each row's translations come from this result rather
                // than from a query per row.
                var translations = TranslationTable.Read(DbProvider, pickup, DisplayString);
                // A null DisplayString is passed as a null original text. The row ID is cast
                // directly to Guid, so the column must hold GUID values.
                items.AddRange(Sql($"SELECT ID, {DisplayString} FROM [{pickup}]").Rows.Cast<DataRow>().Select(r => new LocalizationItemPickup
                {
                    RecordId = (Guid)r["ID"],
                    DataClassName = pickup,
                    DataAttributeName = DisplayString,
                    Translations = TranslationTable.Of(translations, (Guid)r["ID"], r.IsNull(DisplayString) ? null : (string)r[DisplayString]),
                }));
            }
            return items;
        }

        /// <summary>
        /// Writes the item's translations for its table, attribute and record through a
        /// DataLocalizationRepository created for this call.
        /// </summary>
        public void UpdatePickupData(LocalizationItemPickup item) =>
            new DataLocalizationRepository(DbProvider).UpdateLocalization(item.DataClassName, item.DataAttributeName, item.RecordId, item.Translations, Guid.Empty, null);
    }
}
