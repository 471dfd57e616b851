/*
 * Reads and writes localization strings and their per-culture translations, both for templates and
 * for global use. Every read goes through ReadStrings, whose lcid argument selects all
 * translations, one culture's translations or none. Writes treat the string row and its
 * translation rows in a set order: an update replaces all translations, and a delete removes
 * translations before the string so their owner can still be matched. Usage lookups search
 * template texts for the key and map the templates found to widgets.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valnonex.Pandora.Contracts.Internationalization;

namespace Valnonex.Pandora.Persistence
{
    /// <summary>
    /// The localization strings: rows of PDRLocalizationStringClass (ID = the key, the object is the
    /// template the string belongs to, none for a global string; Value, FrontendKey), their
    /// translations rows of PDRLocalizationStringClass-CI (Owner = the key, LCID, Value).
    /// </summary>
    public partial class ContentWidgetTemplateRepository
    {
        private const string StringClass = "PDRLocalizationStringClass";

        /// <summary>
        /// Passing no lcid loads all translations of the string; an unknown ID gives null.
        /// </summary>
        public LocalizationStringFull GetLocalizationString(Guid id) =>
            ReadStrings("WHERE s.ID = @id", null, ("@id", id)).FirstOrDefault();

        public LocalizationStringFull[] GetAllLocalizationStrings(int lcid) => ReadStrings("", lcid);

        /// <summary>
        /// Only strings with no owning object are searched, and translations are skipped. fullMatch
        /// compares Value exactly; otherwise SQLite's || operator builds a contains pattern, so the
        /// keyword ok matches Book.
        /// </summary>
        public LocalizationString[] FindGlobalStrings(string keyword, bool fullMatch) =>
            ReadStrings(fullMatch ? "WHERE s.[Expression-ObjectID] IS NULL AND s.Value = @k" : "WHERE s.[Expression-ObjectID] IS NULL AND s.Value LIKE '%' || @k || '%'", -1, ("@k", keyword))
                .Select(s => new LocalizationString { Key = s.Key, ObjectId = s.ObjectId, Value = s.Value, FrontendKey = s.FrontendKey }).ToArray();

        /// <summary>
        /// The owner is the first of templateId, widgetInstanceId and the string's own ObjectId
        /// that is not null; when all three are null, the string is global.
        /// </summary>
        public Guid AddLocalizationString(LocalizationStringFull loc, Guid? templateId, Guid? widgetInstanceId) =>
            InsertString(loc, templateId ?? widgetInstanceId ?? loc.ObjectId);

        public Guid AddGlobalString(LocalizationString loc) => InsertString(loc, null);

        /// <summary>Writes the value and frontend key; the translations given replace the stored ones.</summary>
        public void UpdateLocalizationString(LocalizationStringFull loc)
        {
            Sql($"UPDATE {StringClass} SET Value = @value, FrontendKey = @frontendKey WHERE ID = @id", ("@value", loc.Value), ("@frontendKey", loc.FrontendKey), ("@id", loc.Key));
            // All stored translations are deleted before the given ones are inserted, so a null or
            // empty Translations leaves the string with none.
            Sql($"DELETE FROM [{StringClass}-CI] WHERE Owner = @id", ("@id", loc.Key));
            foreach (var translation in loc.Translations ?? new LocalizationStringValue[0])
                Sql($"INSERT INTO [{StringClass}-CI] (ID, Owner, LCID, Value) VALUES (@ci, @id, @lcid, @value)",
                    ("@ci", Guid.NewGuid()), ("@id", loc.Key), ("@lcid", translation.Lcid), ("@value", translation.Value));
        }

        public void DeleteGlobalString(Guid key)
        {
            // Translations are deleted first because the subquery finds them through the string
            // row, which the next statement removes. A key owned by a template matches neither
            // statement and stays.
            Sql($"DELETE FROM [{StringClass}-CI] WHERE Owner IN (SELECT ID FROM {StringClass} WHERE ID = @id AND [Expression-ObjectID] IS NULL)", ("@id", key));
            Sql($"DELETE FROM {StringClass} WHERE ID = @id AND [Expression-ObjectID] IS NULL", ("@id", key));
        }

        /// <summary>The templates whose views or non-visual controls name the key.</summary>
        public Guid[] FindLocalizationStringUsage(Guid key) =>
            Sql("SELECT Template AS Id FROM PDRContentWidgetTemplateViewClassBase WHERE Template IS NOT NULL AND Content LIKE '%' || @key || '%' " +
                $"UNION SELECT [Expression-ObjectID] FROM {TemplateClass} WHERE NonVisualControls LIKE '%' || @key || '%'", ("@key", key.ToString("D")))
                .Rows.Cast<DataRow>().Select(r => GuidOf(r, "Id")).ToArray();

        /// <summary>A widget whose template names the key or owns the string.</summary>
        public Guid GetArbitraryWidgetWithLocalizationString(Guid key)
        {
            var templates = FindLocalizationStringUsage(key).ToList();
            // The owning template is tried before templates that only name the key. A missing
            // string or a global one adds nothing here.
            var owner = GetLocalizationString(key)?.ObjectId;
            if (owner.HasValue) templates.Insert(0, owner.Value);
            foreach (var template in templates)
            {
                // The first template that has any widget wins, and that widget's object ID is
                // returned; Guid.Empty means no widget was found.
                var widget = Sql("SELECT [Expression-ObjectID] AS Id FROM PDRContentWidgetClassBase WHERE Template = @t", ("@t", template)).Rows.Cast<DataRow>().FirstOrDefault();
                if (widget != null) return GuidOf(widget, "Id");
            }
            return Guid.Empty;
        }

        private Guid InsertString(LocalizationString loc, Guid? objectId)
        {
            // The key is generated here rather than taken from loc, and it is returned to the
            // caller.
            var key = Guid.NewGuid();
            Sql($"INSERT INTO {StringClass} (ID, [Expression-ObjectID], Value, FrontendKey) VALUES (@id, @objectId, @value, @frontendKey)",
                ("@id", key), ("@objectId", objectId), ("@value", loc.Value), ("@frontendKey", loc.FrontendKey));
            return key;
        }

        /// <summary>The strings that meet the condition, with their translations (lcid: only that culture's; -1: none).</summary>
        private LocalizationStringFull[] ReadStrings(string where, int? lcid, params (string Name, object Value)[] parameters)
        {
            // An lcid of -1 skips reading translations. Otherwise the whole translation table is
            // read once, keyed by string, and filtered for each string: null keeps all, and a
            // culture code keeps only matching rows, so lcid 7 keeps only rows with Lcid 7.
            var translations = lcid == -1 ? new Dictionary<Guid, List<LocalizationStringValue>>() : TranslationTable.Read(DbProvider, StringClass, "Value");
            // A null ObjectId marks a global string and stays null rather than becoming
            // Guid.Empty.
            return Sql($"SELECT s.ID, s.[Expression-ObjectID] AS ObjectId, s.Value, s.FrontendKey FROM {StringClass} s {where}", parameters).Rows.Cast<DataRow>()
                .Select(r => new LocalizationStringFull
                {
                    Key = GuidOf(r, "ID"),
                    ObjectId = r.IsNull("ObjectId") ? (Guid?)null : GuidOf(r, "ObjectId"),
                    Value = r["Value"] as string,
                    FrontendKey = r["FrontendKey"] as string,
                    Translations = (translations.TryGetValue(GuidOf(r, "ID"), out var found) ? found : new List<LocalizationStringValue>())
                        .Where(t => lcid == null || t.Lcid == lcid).ToArray(),
                }).ToArray();
        }
    }
}
