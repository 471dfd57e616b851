/*
 * Works out which localised fields a user's grid shows by merging default visibility flags with
 * the grid personalization data the user has stored. Those defaults come from the display types of
 * one fixed data query class column object. GetUserSelectedLanguages receives the defaults as a
 * parameter and does not call GetDefaultFieldsConfiguration itself.
 */
using Valnonex.Pandora.Contracts;
using System.Collections.Generic;
using System.Linq;

namespace Valnonex.Pandora.BizLogic
{
    public class LocalizationSettingsManager : ILocalizationSettingsManager
    {
        private const string GridPersonalization = "gridPersonalization";
        private readonly IUserStorageService _userStorageService;

        public LocalizationSettingsManager(IUserStorageService userStorageService)
        {
            _userStorageService = userStorageService;
        }

        /// <summary>
        /// Default entries whose key lacks "Value" are kept only when true. Entries with "Value" in
        /// the key come through only if the stored data names them, taking the stored flag. If no
        /// stored segment mentions visible, the defaults return unchanged, false entries included.
        /// </summary>
        public IDictionary<string, bool> GetUserSelectedLanguages(IDictionary<string, bool> defaultSettings)
        {
            var res = new Dictionary<string, bool>();
            foreach (var lang in defaultSettings.Where(x => !x.Key.Contains("Value") && x.Value))
            {
                res.Add(lang.Key, lang.Value);
            }

            var json = _userStorageService.GetData(GridPersonalization);
            // The stored JSON is scanned as text, not parsed; splitting on "Value" leaves each
            // segment starting with the rest of a field name. Example: segment
            // En":{"visible":false} becomes key ValueEn with false, while En":{"visible":true
            // gives true because both markers start at the same index.
            var fields = json.Split(new[] { "Value" }, System.StringSplitOptions.None);
            var visibleFields = fields.Where(x => x.Contains("visible")).ToArray();
            if (!visibleFields.Any())
            {
                return defaultSettings;
            }

            var userSettings = visibleFields.ToDictionary(a => "Value" + a.Substring(0, a.IndexOf("\":{\"visible")), b => b.IndexOf("\":{\"visible\":true") == b.IndexOf("\":{\"visible"));

            foreach (var l in defaultSettings)
            {
                if (userSettings.Keys.Contains(l.Key))
                {
                    // The ternary amounts to taking the stored flag, since when it differs from
                    // the default the negated default equals it.
                    var val = userSettings[l.Key] != defaultSettings[l.Key] ? new KeyValuePair<string, bool>(l.Key, !defaultSettings[l.Key]) : l;
                    res.Add(val.Key, val.Value);
                }
            }

            return res;
        }

        /// <summary>
        /// Returns expression-to-visible pairs, visible when DisplayType is 0; an empty object or a
        /// missing column table gives an empty dictionary.
        /// </summary>
        public IDictionary<string, bool> GetDefaultFieldsConfiguration()
        {
            var defaultSettingsDict = new Dictionary<string, bool>();
            const string expressionColumnName = "PDRDataQueryClassColumn";
            // ReSharper disable once StringLiteralTypo
            var dataQueryClassColumnId = System.Guid.Parse("B2AE1485-6360-CDB3-4806-08D61FCECD2A");
            // Only the column fragment of this one fixed object is requested, with rows for all
            // cultures.
            var request = new talnerex.SPS.DataLayer.ObjectRequest("PDRDataQueryType", dataQueryClassColumnId, talnerex.SPS.DataLayer.FragmentSelectOption.All)
            {
                FragmentRequestList = { expressionColumnName },
                GetAllCultures = true,
            };

            request.Load();
            var spsObject = request.SpsObject;

            if (spsObject.IsEmpty)
            {
                return defaultSettingsDict;
            }

            if (!spsObject.ObjectDataSet.Tables.Contains(expressionColumnName))
            {
                return defaultSettingsDict;
            }

            var dataTable = spsObject.ObjectDataSet.Tables[expressionColumnName];

            var rows = dataTable.Rows.Cast<System.Data.DataRow>();
            foreach (var row in rows)
            {
                var expression = row["Expression"]?.ToString();
                var isVisibleInt = row["DisplayType"]?.ToString();

                // The first row with an empty expression or non-integer DisplayType ends the loop
                // and returns the pairs gathered so far; a repeated expression keeps its last
                // row's value.
                if (string.IsNullOrEmpty(expression) || !int.TryParse(isVisibleInt, out int visibleState))
                {
                    return defaultSettingsDict;
                }

                defaultSettingsDict[expression] = visibleState == 0;
            }

            return defaultSettingsDict;
        }
    }
}
