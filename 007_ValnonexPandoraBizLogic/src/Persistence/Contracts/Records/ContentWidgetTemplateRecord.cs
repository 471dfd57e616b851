using System;
using System.Linq;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Stored object of the data layer; its fragments are the rows of its classes.</summary>
    public class ContentWidgetTemplateRecord : PandoraRecord
    {
        public ContentWidgetTemplateFragment ContentWidgetTemplateBase => Adapter?.GetFragment<ContentWidgetTemplateFragment>();
        /// <summary>The PDRLocalizationStringClass fragments of the object.</summary>
        public DbMultiFragment<LocalizationStringFragment> LocalizationStrings => Adapter?.GetMultiFragment<LocalizationStringFragment>();
        /// <summary>
        /// The translations (PDRLocalizationStringClass-CI rows, Owner = the string's ID) of the object's strings, keyed by
        /// ID: the ones loaded into the object, else the stored ones.
        /// </summary>
        public System.Data.DataTable LocalizationStringTranslations
        {
            get
            {
                const string translations = "PDRLocalizationStringClass-CI";
                if (Adapter == null) return null;
                var table = Adapter.Source.IsClassTableLoaded(translations) ? Adapter.Source.ClassTable[translations].Copy()
                    : Stubs.Data.SqlDb.TableExists(translations) ? Stubs.Data.SqlDb.Query($"SELECT * FROM [{translations}] WHERE Owner IN (@owners)",
                        new System.Collections.Generic.Dictionary<string, object> { ["@owners"] = LocalizationStrings.Select(s => s.Id).ToList() }) : null;
                if (table != null) table.PrimaryKey = new[] { table.Columns["ID"] };
                return table;
            }
        }
        /// <summary>The template customisations (rows of PDRContentWidgetTemplateCustom), keyed by ID.</summary>
        public DbMultiFragment<ContentWidgetTemplateCustomFragment> TemplateCustoms => Adapter?.GetMultiFragment<ContentWidgetTemplateCustomFragment>();
    }

    /// <summary>Row of class PDRContentWidgetTemplateClassBase.</summary>
    public class ContentWidgetTemplateFragment : PandoraFragment
    {
        public ContentWidgetTemplateFragment() : base("PDRContentWidgetTemplateClassBase")
        {
        }

        public string NonVisualControls
        {
            get => Get<string>("NonVisualControls");
            set => Set("NonVisualControls", value);
        }

        public string DataModelExtensions
        {
            get => Get<string>("DataModelExtensions");
            set => Set("DataModelExtensions", value);
        }
    }

    /// <summary>Row of class PDRLocalizationStringClass.</summary>
    public class LocalizationStringFragment : PandoraFragment
    {
        public LocalizationStringFragment() : base("PDRLocalizationStringClass")
        {
        }

        public string Name
        {
            get => Get<string>("Name");
            set => Set("Name", value);
        }

        public string Value
        {
            get => Get<string>("Value");
            set => Set("Value", value);
        }
    }

    /// <summary>Row of class PDRContentWidgetTemplateCustom.</summary>
    public class ContentWidgetTemplateCustomFragment : PandoraFragment
    {
        public ContentWidgetTemplateCustomFragment() : base("PDRContentWidgetTemplateCustom")
        {
        }

        public string DataModelExtentionDiff
        {
            get => Get<string>("DataModelExtentionDiff");
            set => Set("DataModelExtentionDiff", value);
        }

        public string NonVisualControlsDiff
        {
            get => Get<string>("NonVisualControlsDiff");
            set => Set("NonVisualControlsDiff", value);
        }
    }
}
