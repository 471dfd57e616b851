/*
 * Tests the translation service and widget localization against seeded localization data. A
 * translation item is addressed by a string id made of the object id, the class and the attribute,
 * joined by underscores, as StringItem builds it for localization strings. GetAllTranslations
 * gathers the items, UpdateLocalizationItem writes one back to its own table, and
 * GetTranslationItemById reads it again. Most reads build a fresh Service(), so the values come
 * from storage. One test shares a WidgetLocalization instance to show that an update refreshes its
 * cached strings, and export and import go through Excel sheets whose header row names the Id,
 * Context and language columns.
 */
extern alias p007;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using talnerex.SPS.Utility.Export;
using Valnonex.Common;
using p007::Valnonex.Pandora.BizLogic;
using p007::Valnonex.Pandora.BizLogic.ContentWidget;
using p007::Valnonex.Pandora.Persistence;
using Valnonex.Pandora.Contracts.Internationalization;
using Valnonex.Persistence.Contracts;
using Xunit;

namespace Valnonex.Tests.Part007
{
    /// <summary>
    /// Translations over the seed block "007 localization": global strings G1 "Save" (named by a view of
    /// template T1, whose widget W1 application A1 opens), G2 "Welcome" (login.title) and G3 "Cancel"
    /// (login.btn.cancel), L1 "Ticket" of T1; translated navigation items, articles, class names and a pickup.
    /// </summary>
    public class TranslationTests : Part007Fixture
    {
        private static readonly Guid G1 = Id("1a05", 1), G2 = Id("1a05", 2), G3 = Id("1a05", 3), L1 = Id("1a05", 4), W1 = Id("1a03", 1);

        /// <summary>
        /// Builds the id of a localization string's Value item, so G1 becomes its guid followed by
        /// _PDRLocalizationStringClass_Value.
        /// </summary>
        private static string StringItem(Guid key) => key + "_PDRLocalizationStringClass_Value";

        /// <summary>
        /// Each call gives a new WidgetLocalization over the shared Caches, so a test that must see
        /// a cache refresh has to pass the same instance to Service.
        /// </summary>
        private WidgetLocalization Strings() => new WidgetLocalization(new ContentWidgetTemplateRepository(Db), Caches, null);

        /// <summary>
        /// A WidgetLocalization passed in is shared with the service, so updates refresh the
        /// caller's instance; otherwise a new one is made.
        /// </summary>
        private TranslationService Service(WidgetLocalization strings = null) =>
            new TranslationService(strings ?? Strings(), new LocalizationStringRepository(Db), null,
                new EntityDataService(new EntityDataRepository(Db), Container.Get<IEnumerationProvider>(), Container.Get<IGenericRecordRepositoryProvider>(), Container.Get<ISchemaService>(), null, Container.Get<IDataLayerSubFilterCache>(), null),
                new DataLocalizationRepository(Db), new ApplicationRelationsRepository(Db), new SchemaLocalizationRepository(Db), new PickupLocalizationRepository(Db),
                null, new GlobalConfigurationRepository(Db), null, null, Db, Caches);

        /// <summary>
        /// Runs read under the given culture and restores the thread's previous culture in finally,
        /// even when read throws, so later code on the thread keeps its culture.
        /// </summary>
        private static T InCulture<T>(string culture, Func<T> read)
        {
            var previous = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            try { return read(); }
            finally { Thread.CurrentThread.CurrentCulture = previous; }
        }

        [Fact]
        public void GetAllTranslations_GathersStringsSchemaPickupsAndData()
        {
            // ToDictionary throws on a duplicate key, so this line also requires every item id to
            // be unique.
            var items = Service().GetAllTranslations().ToDictionary(i => i.Id);

            Assert.Equal("Speichern", items[StringItem(G1)].ValueDe);
            Assert.Equal("Localization string", items[StringItem(G1)].TypeDisplayName);
            Assert.Equal("Service Desk", items[StringItem(L1)].Applications);
            Assert.Equal("Drucker", items[Id("1a09", 1) + "_SPSArticleClassBase_Title"].ValueDe);
            Assert.Equal("Vorgänge", items[Id("8f01", 1) + "_PDRNavigationItemClassBase_Title"].ValueDe);
            Assert.Equal("Artikel", items[Id("1a0c", 1) + "_SchemaObjectClass_DisplayName"].ValueDe);
            Assert.Equal("Lokalisierungstext", items[Id("1a0d", 1) + "_PDRLocalizationStringTypePickup_DisplayString"].ValueDe);
            // The Context of a data item reads as class, colon, attribute; no item for
            // SPSAssetClassBase's DisplayName may appear.
            Assert.DoesNotContain(items.Values, i => i.Context == "SPSAssetClassBase : DisplayName");
        }

        [Fact]
        public void UpdateLocalizationItem_StoresTheTranslationAndRefreshesTheStringCache()
        {
            var strings = Strings();
            // This first read fills the instance's cache with the seeded German text, so the later
            // read proves the update refreshed that cache.
            Assert.Equal("Speichern", strings.GetLocalString(G1, new CultureInfo("de-DE")));

            // Translations are keyed by Lcid; the 1031 entry is the text the de-DE lookup returns
            // after the update.
            var updated = new LocalizationItemBase { Translations = new[] { new LocalizationStringValue { Lcid = 9, Value = "Save" }, new LocalizationStringValue { Lcid = 1031, Value = "Sichern" } } };
            // The service gets the same strings instance, so it refreshes that instance's cache
            // when it stores the item.
            Assert.True(Service(strings).UpdateLocalizationItem(StringItem(G1), updated));

            Assert.Equal("Sichern", strings.GetLocalString(G1, new CultureInfo("de-DE")));
            Assert.Equal("Sichern", Service().GetTranslationItemById(StringItem(G1)).ValueDe);
            // An id that names no item makes the update return false instead of throwing.
            Assert.False(Service().UpdateLocalizationItem("unknown", updated));
        }

        [Fact]
        public void UpdateLocalizationItem_WritesClassNamesAndPickupTextsToTheirTranslationTables()
        {
            // These ids name a schema class display name and a pickup text, which the update
            // writes to their own translation tables rather than as localization strings.
            string className = Id("1a0c", 1) + "_SchemaObjectClass_DisplayName", pickup = Id("1a0d", 2) + "_PDRLocalizationStringTypePickup_DisplayString";
            // One entry with Lcid 7 is enough for ValueDe to show the text when the items are read
            // again.
            var german = new LocalizationItemBase { Translations = new[] { new LocalizationStringValue { Lcid = 7, Value = "Beitrag" } } };

            Assert.True(Service().UpdateLocalizationItem(className, german));
            Assert.True(Service().UpdateLocalizationItem(pickup, german));

            var items = Service().GetAllTranslations().ToDictionary(i => i.Id);
            Assert.Equal("Beitrag", items[className].ValueDe);
            Assert.Equal("Beitrag", items[pickup].ValueDe);
        }

        [Fact]
        public void SetGenericDataConfig_DropsTheDataOfAClassTakenOffTheList()
        {
            var service = Service();
            // Before the change, SPSArticleClassBase is on the list and its Title data is offered
            // for translation.
            Assert.Contains(service.GetAllTranslations(), i => i.Context.Contains("SPSArticleClassBase : Title"));
            var article = service.GetLocalizableDataResourcesList().Single(r => r.ClassName == "SPSArticleClassBase");
            Assert.True(article.IsIncluded);

            article.IsIncluded = false;
            // Storing the resource with IsIncluded false takes its class off the stored list. The
            // list then becomes an empty string, so this was the only class on it.
            service.SetGenericDataConfig(new[] { article });

            Assert.DoesNotContain(service.GetAllTranslations(), i => i.Context.Contains("SPSArticleClassBase : Title"));
            Assert.Equal("", new GlobalConfigurationRepository(Db).GetLocalizationClassesList());
        }

        [Fact]
        public void Export_WritesTheLanguageColumnsTheUserShows()
        {
            // The exporter takes the language columns from the settings stored for the user given
            // to UserStorageService; here those are En and De.
            var exporter = new LocalizationExporter(new ExcelHelper(), new LocalizationSettingsManager(new UserStorageService(new User { UserId = U1 }, Db)));
            var item = Service().GetTranslationItemById(StringItem(G1));

            var result = exporter.Export(new LocalizationItemResult { Items = new[] { item } });

            // ToLists parses the workbook into the header row as Item1 and the data rows as Item2.
            var sheet = new ExcelHelper().ToLists(new MemoryStream(result.Content));
            Assert.Equal(new[] { "Id", "Context", "En", "De" }, sheet.Item1);
            Assert.Equal(new[] { StringItem(G1), "Global", "Save", "Speichern" }, sheet.Item2.Single());
        }

        [Fact]
        public void Import_PreviewsTheChangedCellsAndAppliesThem()
        {
            var service = Service();
            // The current translations are the baseline that the preview compares the sheet
            // against.
            var original = new LocalizationItemResult { Items = service.GetAllTranslations() };
            // G1 gets new German text, G2 repeats what is stored, and G3 gets German text where
            // none existed. So only G1, marked Changed, and G3, marked New, appear in the diff.
            var rows = new List<List<string>>
            {
                new List<string> { StringItem(G1), "Global", "Save", "Sichern" },
                new List<string> { StringItem(G2), "Frontend: login.title", "Welcome", "Willkommen" },
                new List<string> { StringItem(G3), "Frontend: login.btn.cancel", "Cancel", "Abbrechen" },
            };
            // The importer takes each file as a base64 string of the generated workbook.
            var file = Convert.ToBase64String(new ExcelHelper().GenerateExcel(new[] { "Id", "Context", "En", "De" }, rows, new[] { 1 }).ToArray());
            var importer = new LocalizationImporter(new ExcelHelper());

            // The second argument is the Lcid whose language column is compared, here the De
            // column against ValueDe.
            var diff = importer.PreviewImportLocalizations(new[] { file }, 7, original);

            Assert.Equal(new[] { (StringItem(G1), LocalizationItemChangeType.Changed), (StringItem(G3), LocalizationItemChangeType.New) },
                diff.LocalizationItemChange.Select(c => (c.Id, c.LocalizationItemChangeType)));
            // Applying the diff writes through the service, and fresh services then read the
            // imported values from storage.
            importer.ImportLocalizations(service, diff, original);
            Assert.Equal("Sichern", Service().GetTranslationItemById(StringItem(G1)).ValueDe);
            Assert.Equal("Abbrechen", Service().GetTranslationItemById(StringItem(G3)).ValueDe);
        }

        [Fact]
        public void PreviewImport_ReadsTheParentColumnWhenTheCultureHasNone()
        {
            var original = new LocalizationItemResult { Items = Service().GetAllTranslations() };
            var rows = new List<List<string>> { new List<string> { StringItem(G1), "Sichern" } };
            var file = Convert.ToBase64String(new ExcelHelper().GenerateExcel(new[] { "Id", "De" }, rows, new[] { 1 }).ToArray());

            // Lcid 2055 has no column of its own in the sheet, so the De column is read. Current
            // shows the stored German value that the change would replace.
            var change = new LocalizationImporter(new ExcelHelper()).PreviewImportLocalizations(new[] { file }, 2055, original).LocalizationItemChange.Single();

            Assert.Equal("Speichern", change.Current);
            Assert.Equal("Sichern", change.ChangeTo);
        }

        [Fact]
        public void CreateGlobal_RejectsAValueThatExistsUnlessAFrontendKeyTellsItApart()
        {
            var strings = Strings();
            // Save already exists as G1, so a second global string with the same value and no
            // frontend key is refused.
            Assert.Throws<PandoraException>(() => strings.CreateGlobal(new LocalizationString { Value = "Save" }));

            // A frontend key sets the new string apart, so the same value is accepted.
            strings.CreateGlobal(new LocalizationString { Value = "Save", FrontendKey = "toolbar.save" });

            Assert.Equal(2, strings.FindGlobal("Save", true).Length);
        }

        [Fact]
        public void DeleteGlobal_KeepsAStringATemplateNames()
        {
            var strings = Strings();

            // G1 is still named by a template view, so DeleteGlobal returns false and the string
            // stays, still previewed through W1.
            Assert.False(strings.DeleteGlobal(G1));
            Assert.Equal(W1, strings.GetLocalizationStringPreviewWidget(G1.ToString()));
            // G3 is not used by any template, so it is deleted and can no longer be found by its
            // id string.
            Assert.True(strings.DeleteGlobal(G3));
            Assert.Null(strings.GetLocalizationString(G3.ToString()));
        }

        [Fact]
        public void GetLocalString_FallsBackFromTheCultureToItsParentAndTheValue()
        {
            var strings = Strings();

            // Lookup goes from the exact culture to its parent culture and then to the string's
            // own value: de-CH has its own text, de-AT falls back to de, and fr-FR falls back to
            // the base value.
            Assert.Equal("Grüezi", strings.GetLocalString(G2, new CultureInfo("de-CH")));
            Assert.Equal("Willkommen", strings.GetLocalString(G2, new CultureInfo("de-AT")));
            Assert.Equal("Welcome", strings.GetLocalString(G2, new CultureInfo("fr-FR")));
        }

        [Fact]
        public void GetLoginLocalization_NestsTheFrontendKeysAtTheirDots()
        {
            // GetLoginLocalization reads the thread culture, so the call runs under de-DE through
            // InCulture.
            var json = InCulture("de-DE", () => Strings().GetLoginLocalization());

            // Frontend keys are split at their dots into nested objects, so login.btn.cancel sits
            // under login and then btn. G3 has no German text, so its base value appears.
            Assert.Equal("Willkommen", (string)json["login"]["title"]);
            Assert.Equal("Cancel", (string)json["login"]["btn"]["cancel"]);
        }
    }
}
