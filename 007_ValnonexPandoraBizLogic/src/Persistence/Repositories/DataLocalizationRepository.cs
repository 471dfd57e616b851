/*
 * Reads and writes translations kept in a class's "-CI" table, one row per fragment (Owner) and
 * LCID with a column per localized attribute. ReadTranslations is the shared reader. It skips
 * requested attributes missing from the table, joins the class table for each fragment's object
 * ID, and returns one tuple per row. The two GetLocalization overloads group those tuples
 * differently, and UpdateLocalization updates or inserts one attribute per language.
 * GetLocalizableDataResourcesList finds the classes that have such a table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Schema.Internal;
using Valnonex.Pandora.Contracts.Internationalization;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence
{
    /// <summary>
    /// Translations in the localization table of a class ("Class-CI": Owner = fragment ID, LCID,
    /// one column per localized attribute). A class is localizable when it has such a table.
    /// </summary>
    public class DataLocalizationRepository : RepositoryBase, IDataLocalizationRepository
    {
        public DataLocalizationRepository(IDbProvider dbProvider) : base(dbProvider)
        {
        }

        /// <summary>
        /// Groups by fragment ID, or by object ID when useObjectId is true (null counts as false).
        /// Each entry lists every requested attribute, with empty Translations where no row has a
        /// value. Records with no translation rows are absent.
        /// </summary>
        public Dictionary<Guid, LocalizationDataAttribute[]> GetLocalization(string className, string[] attributes, Guid[] objectIds = null, bool? useObjectId = null)
        {
            var rows = ReadTranslations(className, attributes, objectIds, useObjectId == true);
            return rows.GroupBy(r => r.Key)
                .ToDictionary(g => g.Key, g => attributes.Select(a => new LocalizationDataAttribute
                {
                    AttributeName = a,
                    Translations = g.Where(r => r.Values.ContainsKey(a)).Select(r => new LocalizationStringValue { Lcid = r.Lcid, Value = r.Values[a] }).ToArray(),
                }).ToArray());
        }

        public IEnumerable<LocalizationItem> GetLocalization(string className, string[] attributes, Guid[] objectIds, int? lcid, Func<LocalizationItem> constructLocalItemFunc)
        {
            var rows = ReadTranslations(className, attributes, objectIds, false);
            // As an iterator, nothing is read until enumeration. Groups by fragment and object
            // together, so 2 fragments and 3 attributes yield 6 items. An lcid narrows the
            // translations, but an item is still yielded with an empty array when that language is
            // missing.
            foreach (var group in rows.GroupBy(r => (r.Key, r.ObjectId)))
            {
                foreach (var attribute in attributes)
                {
                    // The factory lets callers supply a subtype; a LocalizationItemGenericData
                    // also gets the class and attribute names.
                    var item = constructLocalItemFunc();
                    item.RecordId = group.Key.Key;
                    item.ObjectId = group.Key.ObjectId;
                    item.Translations = group.Where(r => r.Values.ContainsKey(attribute) && (lcid == null || r.Lcid == lcid))
                        .Select(r => new LocalizationStringValue { Lcid = r.Lcid, Value = r.Values[attribute] }).ToArray();
                    if (item is LocalizationItemGenericData data)
                    {
                        data.DataClassName = className;
                        data.DataAttributeName = attribute;
                    }
                    yield return item;
                }
            }
        }

        public LocalizableDataResource[] GetLocalizableDataResourcesList(HashSet<string> excludedClasses, IEnumerable<string> whiteList, bool includedOnly)
        {
            // Whitelist checks ignore case. A null whiteList includes nothing, so includedOnly
            // then returns an empty array.
            var white = new HashSet<string>(whiteList ?? Enumerable.Empty<string>(), StringComparer.OrdinalIgnoreCase);
            return SPSDataEngineSchemaReader.ObjectClasses
                .Where(c => (excludedClasses == null || !excludedClasses.Contains(c.Name)) && Stubs.Data.SqlDb.TableExists(c.Name + "-CI"))
                .Select(c => new LocalizableDataResource(c.ID, c.Name, LocalizedColumns(c.Name), white.Contains(c.Name)))
                .Where(r => !includedOnly || r.IsIncluded)
                .ToArray();
        }

        public void UpdateLocalization(string className, string attributeName, Guid recordId, LocalizationStringValue[] translations, Guid objectId, string dataTypeName)
        {
            // For each language, if a row exists for this fragment and LCID only this attribute
            // column is updated, leaving its other attributes as they are. Otherwise a row with a
            // new ID is inserted holding just this attribute. @id is bound in both cases but read
            // only by the insert.
            string table = className + "-CI";
            foreach (var translation in translations ?? new LocalizationStringValue[0])
            {
                int changed = Convert.ToInt32(Sql($"SELECT COUNT(1) FROM [{table}] WHERE Owner = @owner AND LCID = @lcid", ("@owner", recordId), ("@lcid", translation.Lcid)).Rows[0][0]);
                Sql(changed > 0
                        ? $"UPDATE [{table}] SET [{attributeName}] = @value WHERE Owner = @owner AND LCID = @lcid"
                        : $"INSERT INTO [{table}] (ID, Owner, LCID, [{attributeName}]) VALUES (@id, @owner, @lcid, @value)",
                    ("@value", translation.Value), ("@owner", recordId), ("@lcid", translation.Lcid), ("@id", Guid.NewGuid()));
            }
        }

        /// <summary>
        /// Every column other than ID, Owner and LCID (any case) counts as a localized attribute.
        /// </summary>
        private string[] LocalizedColumns(string className) =>
            Stubs.Data.SqlDb.Columns(className + "-CI").Where(c => !new[] { "ID", "Owner", "LCID" }.Contains(c, StringComparer.OrdinalIgnoreCase)).ToArray();

        private List<(Guid Key, Guid ObjectId, int Lcid, Dictionary<string, string> Values)> ReadTranslations(string className, string[] attributes, Guid[] objectIds, bool byObjectId)
        {
            var result = new List<(Guid, Guid, int, Dictionary<string, string>)>();
            string table = className + "-CI";
            // A class without a "-CI" table yields no rows, so both GetLocalization overloads
            // return empty results.
            if (!Stubs.Data.SqlDb.TableExists(table)) return result;
            var columns = new HashSet<string>(Stubs.Data.SqlDb.Columns(table), StringComparer.OrdinalIgnoreCase);
            // Only requested attributes that exist as columns are selected; a missing attribute
            // just gets no values.
            var present = attributes.Where(columns.Contains).ToArray();
            string select = "SELECT l.Owner AS Owner, c.[Expression-ObjectID] AS ObjectId, l.LCID AS LCID" + string.Concat(present.Select(a => $", l.[{a}] AS [{a}]")) +
                            $" FROM [{table}] l JOIN [{className}] c ON c.ID = l.Owner";
            // Object IDs go into the IN list as quoted GUIDs in D format. Null or empty objectIds
            // reads the whole table.
            if (objectIds != null && objectIds.Length > 0)
                select += " WHERE c.[Expression-ObjectID] IN (" + string.Join(", ", objectIds.Select(i => $"'{i:D}'")) + ")";
            foreach (DataRow row in Sql(select).Rows)
            {
                var owner = (Guid)row["Owner"];
                var objectId = row.IsNull("ObjectId") ? Guid.Empty : (Guid)row["ObjectId"];
                // NULL cells are left out, so the callers' ContainsKey checks tell a missing
                // translation from an empty string.
                var values = present.Where(a => !row.IsNull(a)).ToDictionary(a => a, a => row[a].ToString());
                // A NULL LCID is reported as 9.
                result.Add((byObjectId ? objectId : owner, objectId, row.IsNull("LCID") ? 9 : Convert.ToInt32(row["LCID"]), values));
            }
            return result;
        }
    }
}
