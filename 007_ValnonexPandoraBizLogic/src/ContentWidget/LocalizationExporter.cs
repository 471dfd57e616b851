/*
 * Exports localization items as an xlsx spreadsheet with Id, Context and Value columns plus one
 * column per language the user has selected. Each cell is filled by reading the item property with
 * the same name as its column through reflection, and the rows are handed to the Excel helper for
 * a single worksheet.
 */
using System.Collections.Generic;
using System.Linq;
using Valnonex.Common.Extensions;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.Internationalization;
using talnerex.SPS.Utility.Export;

using Valnonex.Pandora.Contracts.Entity;
namespace Valnonex.Pandora.BizLogic.ContentWidget
{
    public class LocalizationExporter : ILocalizationExporter
    {
        private readonly IExcelHelper _excelHelper;
        private readonly ILocalizationSettingsManager _localizationSettingsManager;

        public LocalizationExporter(IExcelHelper excelHelper, ILocalizationSettingsManager localizationSettingsManager)
        {
            _excelHelper = excelHelper;
            _localizationSettingsManager = localizationSettingsManager;
        }

        public ExportResult Export(LocalizationItemResult localizationItemResult)
        {
            var selectedWorksheets = new[] { 1 };
            var localizationItemAttributes = typeof(LocalizationItem);
            var fieldsConfiguration = _localizationSettingsManager.GetDefaultFieldsConfiguration();
            // Only languages flagged true are kept; their keys become column names.
            var selectedLanguages = _localizationSettingsManager
                .GetUserSelectedLanguages(fieldsConfiguration)
                .Where(pair => pair.Value)
                .ToDictionary(pair => pair.Key, pair => pair.Value);
            var rows = new List<List<string>>();

            var headerList = new List<string> { nameof(LocalizationItem.Id), nameof(LocalizationItem.Context), nameof(LocalizationItem.Value) };
            headerList.AddRange(selectedLanguages.Keys);
            // Except also removes duplicate column names, since it yields distinct elements.
            headerList = headerList.Except(new List<string>
            {
                nameof(LocalizationItem.Widgets)
            }).ToList();

            foreach (LocalizationItem item in localizationItemResult.Items)
            {
                var row = new List<string>();
                foreach (var header in headerList)
                {
                    // A header with no matching public property, or a null property value, gives a
                    // null cell.
                    var attribute = localizationItemAttributes.GetProperty(header);
                    var value = attribute?.GetValue(item, null)?.ToString();
                    row.Add(value);
                }

                rows.Add(row);
            }

            // Column titles lose the Value text: Value itself is shown as En, and a header such as
            // ValueFr would be shown as Fr.
            var headers = headerList.Select(v =>
                     {
                         if (!v.Contains(nameof(LocalizationItem.Value)))
                             return v;

                         return v == nameof(LocalizationItem.Value) ? "En" : v.Replace(nameof(LocalizationItem.Value), "");
                     }).ToArray();

            var excelContent = _excelHelper.GenerateExcel(headers, rows, selectedWorksheets);

            // A null result from the helper leaves Content null.
            var exportResult = new ExportResult
            {
                Content = excelContent?.ToArray(),
                ContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
                FileName = "Export.xlsx"
            };

            return exportResult;
        }
    }
}
