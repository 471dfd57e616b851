/*
 * Turns an uploaded translation spreadsheet into a list of proposed changes, then applies accepted
 * changes to stored localization items. PreviewImportLocalizations decodes a base64 workbook,
 * reads its header and rows through the injected Excel helper, and compares one culture column, or
 * its parent culture's column, against current values. With culture 0 it only reports which
 * languages the file's columns hold. ImportLocalizations takes the resulting diff with the
 * original items, edits or adds the matching translation, and saves each item through the
 * translation service.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.Internationalization;
using talnerex.SPS.Utility.Export;

namespace Valnonex.Pandora.BizLogic.ContentWidget
{

	public class LocalizationImporter : ILocalizationImporter
	{
		private readonly IExcelHelper _excelHelper;

		public LocalizationImporter(IExcelHelper excelHelper)
		{
			_excelHelper = excelHelper;
		}

		public void ImportLocalizations(ITranslationService translationService, LocalizationItemDiff localizationItemDiff,
			LocalizationItemResult originalTranslations)
		{
			// Returns without doing anything when the diff or its change list is null; an empty
			// list just loops zero times.
			if (localizationItemDiff?.LocalizationItemChange == null)
			{
				return;
			}

			foreach (var change in localizationItemDiff.LocalizationItemChange)
			{
				var parentCultureLcid = LocalizationItem.GetParentCultureLcid(localizationItemDiff.TargetLanguageLCID);

				// Changes whose Id has no original item are skipped and never saved.
				var localization = originalTranslations.Items.FirstOrDefault(x => x.Id == change.Id);
				if (localization == null)
				{
					continue;
				}

				// Prefers the exact culture's translation and falls back to the parent culture's,
				// so a parent match is overwritten rather than a child entry being added.
				var translation = localization.Translations.FirstOrDefault(x => x.Lcid == localizationItemDiff.TargetLanguageLCID) ??
								  localization.Translations.FirstOrDefault(x => x.Lcid == parentCultureLcid);


				// Add new translation if there is nothing for child or parent
				if (translation == null && change.LocalizationItemChangeType == LocalizationItemChangeType.New)
				{
					// Translations is an array, so it is copied to a list, extended and
					// reassigned.
					var localizationList = localization.Translations.ToList();
					localizationList.Add(new LocalizationStringValue() { Lcid = localizationItemDiff.TargetLanguageLCID, Value = change.ChangeTo });

					localization.Translations = localizationList.ToArray();
				}


				if (translation != null)
				{
					translation.Value = change.ChangeTo;
				}

				// Runs for every matched change, even when neither branch above altered the item.
				translationService.UpdateLocalizationItem(change.Id, localization);
			}
		}

		public LocalizationItemDiff PreviewImportLocalizations(string[] localizations,
			int cultureLcid, LocalizationItemResult localizationItemResult)
		{
			// Only the first element is read; any others are ignored.
			if (string.IsNullOrEmpty(localizations[0]))
			{
				return new LocalizationItemDiff();
			}

			byte[] localizationResourceExcel = Convert.FromBase64String(localizations[0]);

			var memoryStream = new MemoryStream(localizationResourceExcel);

			var values = _excelHelper.ToLists(memoryStream);

			if (values == null)
				return new LocalizationItemDiff();

			if (cultureLcid == 0)
			{
				// Item1 is the header row; every header except "Id" is treated as a language
				// column.
				return new LocalizationItemDiff { LanguageInfo = GetFileLanguages(values.Item1.Except(new[] { "Id" }).ToList()) };
			}

			var localizationItemDiff = new LocalizationItemDiff(cultureLcid);

			var newColumnName = LocalizationItem.GetPropertyNameForCulture(new CultureInfo(cultureLcid), false);

			var idIndex = values.Item1.IndexOf("Id");
			int valueIndex;
			int cultureLcidUsed;

			// When the sheet has no column for the requested culture, the parent culture's column
			// is read and later compared with stored parent values.
			if (values.Item1.IndexOf(newColumnName) == -1)
			{
				var parentId = LocalizationItem.GetParentCultureLcid(cultureLcid);

				var parentColumnName = LocalizationItem.GetPropertyNameForCulture(new CultureInfo(parentId), false);

				valueIndex = values.Item1.IndexOf(parentColumnName);

				cultureLcidUsed = parentId;
			}
			else
			{
				valueIndex = values.Item1.IndexOf(newColumnName);

				cultureLcidUsed = cultureLcid;
			}

			// With neither column present, an empty diff is returned.
			if (valueIndex == -1)
				return new LocalizationItemDiff();
			for (var z = 0; z < values.Item2.Count; z++)
			{
				var loc = values.Item2[z];

				var localizationItemChange = new LocalizationItemChange()
				{
					Id = loc[idIndex],
					ChangeTo = loc[valueIndex]
				};

				var translation = localizationItemResult.Items.FirstOrDefault(x => x.Id == loc[idIndex]);
				if (translation == null)
				{
					localizationItemChange.LocalizationItemChangeType = LocalizationItemChangeType.NotFound;
				}
				else
				{
					var currentTranslation = translation.GetValueByLcid(cultureLcidUsed)?.Trim();
					// Bare line feeds become CRLF before comparing, so "a\nb" in the sheet equals
					// a stored "a\r\nb"; the stored value is trimmed but the sheet value is not.
					var value = Regex.Replace(loc[valueIndex], "(?<!\r)\n", "\r\n");

					// No changes
					if (currentTranslation == value ||
						(string.IsNullOrEmpty(currentTranslation) && string.IsNullOrEmpty(loc[valueIndex])))
					{
						continue;
					}

					// An empty current value marks the row New, otherwise Changed; rows with
					// unknown Ids never reach the diff list.
					if (string.IsNullOrEmpty(currentTranslation))
					{
						localizationItemChange.Current = currentTranslation;
						localizationItemChange.LocalizationItemChangeType = LocalizationItemChangeType.New;
					}
					else
					{
						localizationItemChange.Current = currentTranslation;
						localizationItemChange.LocalizationItemChangeType = LocalizationItemChangeType.Changed;
					}

					localizationItemDiff.LocalizationItemChange.Add(localizationItemChange);
				}
			}

			return localizationItemDiff;
		}

		private LanguageInfo[] GetFileLanguages(List<string> columnNames)
		{
			var languageInfo = new List<LanguageInfo>();
			columnNames.ForEach(c =>
			{
				// Header names lack the "Value" prefix that item property names carry, so it is
				// added before lookup; unrecognised headers are skipped.
				var culture = LocalizationItem.GetCultureByPropertyName($"Value{c}");
				if (culture == null)
					return;


				// The title is the culture's native name with its first letter upper-cased.
				languageInfo.Add(
					new LanguageInfo()
					{
						Title = culture.NativeName[0].ToString().ToUpper() + culture.NativeName.Substring(1),
						LCID = culture.LCID
					});
			});

			return languageInfo.ToArray();
		}
	}
}
