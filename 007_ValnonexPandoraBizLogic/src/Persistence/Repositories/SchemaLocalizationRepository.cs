/*
 * Gathers the display names of schema classes, their attributes and schema types as localization
 * items with their translations, and writes translation edits back. Classes are chosen first by
 * black list and an optional name list, and the chosen class IDs then decide which attributes are
 * included. Each table's translations are read once and matched to rows by ID. The original text
 * is the row's DisplayName, or its Name when it has none. All three kinds of update go through
 * DataLocalizationRepository on the DisplayName attribute.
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
    /// Display names of the schema (SchemaObjectClass, SchemaObjectAttribute, SchemaObjectType): the
    /// row's DisplayName (its Name when it has none) is the original text, the translations are in
    /// the tables' "-CI" tables (column DisplayName).
    /// </summary>
    public class SchemaLocalizationRepository : RepositoryBase, ISchemaLocalizationRepository
    {
        private const string DisplayName = "DisplayName";

        public SchemaLocalizationRepository(IDbProvider dbProvider) : base(dbProvider)
        {
        }

        public IEnumerable<LocalizationItem> GetClassesAndAttributesDisplayNames(HashSet<string> blackList, ICollection<string> classNames = null)
        {
            // Maps class ID to name for each kept class, and a null black list or null name list
            // lets every class through. With classNames {"A"}, only class A and, further down,
            // only A's attributes are returned.
            var classes = Rows("SchemaObjectClass")
                .Where(r => (blackList == null || !blackList.Contains((string)r["Name"])) && (classNames == null || classNames.Contains((string)r["Name"])))
                .ToDictionary(r => (Guid)r["ID"], r => (string)r["Name"]);
            var classTranslations = TranslationTable.Read(DbProvider, "SchemaObjectClass", DisplayName);
            var items = new List<LocalizationItem>();
            // The class table is queried again here, and rows are kept by the IDs chosen above.
            foreach (DataRow row in Rows("SchemaObjectClass").Where(r => classes.ContainsKey((Guid)r["ID"])))
            {
                items.Add(new LocalizationItemClassDisplayName
                {
                    RecordId = (Guid)row["ID"],
                    ClassName = (string)row["Name"],
                    Translations = TranslationTable.Of(classTranslations, (Guid)row["ID"], Original(row)),
                });
            }

            var attributeTranslations = TranslationTable.Read(DbProvider, "SchemaObjectAttribute", DisplayName);
            // Attributes of excluded classes drop out through the ClassID lookup, which also
            // supplies each attribute's class name.
            foreach (DataRow row in Rows("SchemaObjectAttribute").Where(r => classes.ContainsKey((Guid)r["ClassID"])))
            {
                items.Add(new LocalizationItemAttrDisplayName
                {
                    RecordId = (Guid)row["ID"],
                    ClassId = (Guid)row["ClassID"],
                    ClassName = classes[(Guid)row["ClassID"]],
                    AttrName = (string)row["Name"],
                    Translations = TranslationTable.Of(attributeTranslations, (Guid)row["ID"], Original(row)),
                });
            }
            return items;
        }

        public IEnumerable<LocalizationItem> GetTypesDisplayNames()
        {
            // Every type row is returned, because types have no black list or name filter.
            var translations = TranslationTable.Read(DbProvider, "SchemaObjectType", DisplayName);
            return Rows("SchemaObjectType").Select(r => new LocalizationItemTypeDisplayName
            {
                RecordId = (Guid)r["ID"],
                SchemaTypeName = (string)r["Name"],
                Translations = TranslationTable.Of(translations, (Guid)r["ID"], Original(r)),
            }).ToArray();
        }

        public void UpdateClassDisplayName(LocalizationItemClassDisplayName item) => Update("SchemaObjectClass", item);

        public void UpdateAttrDisplayName(LocalizationItemAttrDisplayName item) => Update("SchemaObjectAttribute", item);

        public void UpdateTypeDisplayName(LocalizationItemTypeDisplayName item) => Update("SchemaObjectType", item);

        /// <summary>
        /// All three update methods share this call and differ only in the table they pass.
        /// </summary>
        private void Update(string table, LocalizationItem item) =>
            new DataLocalizationRepository(DbProvider).UpdateLocalization(table, DisplayName, item.RecordId, item.Translations, Guid.Empty, null);

        /// <summary>
        /// Selects every column so that Original can check whether a DisplayName column exists.
        /// </summary>
        private IEnumerable<DataRow> Rows(string table) => Sql($"SELECT * FROM [{table}]").Rows.Cast<DataRow>();

        /// <summary>
        /// Falls back to Name when the table has no DisplayName column or the value is null. An
        /// empty DisplayName is not null, so it is kept as it is.
        /// </summary>
        private static string Original(DataRow row) =>
            row.Table.Columns.Contains(DisplayName) && !row.IsNull(DisplayName) ? (string)row[DisplayName] : (string)row["Name"];
    }
}
