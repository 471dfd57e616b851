using System;
using System.Linq;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts.Entities
{
    /// <summary>Stored object of the data layer; its fragments are the rows of its classes.</summary>
    public class WidgetCategoryRecord : PandoraRecord
    {
        public WidgetCategoryFragment Category => Adapter?.GetFragment<WidgetCategoryFragment>();
    }

    /// <summary>Row of class PDRWidgetCategoryClass.</summary>
    public class WidgetCategoryFragment : PandoraFragment
    {
        public WidgetCategoryFragment() : base("PDRWidgetCategoryClass")
        {
        }

        public string Title
        {
            get => Get<string>("Title");
            set => Set("Title", value);
        }

        public string Description
        {
            get => Get<string>("Description");
            set => Set("Description", value);
        }
    }
}
