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
        public LocalizationStringFragment[] LocalizationStrings => FragmentsOf<LocalizationStringFragment>();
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
}
