using System;
using System.Linq;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts.Entities
{
    /// <summary>Stored object of the data layer; its fragments are the rows of its classes.</summary>
    public class WidgetRecord : ContentWidgetBaseRecord
    {
        public WidgetFragment Widget => Adapter?.GetFragment<WidgetFragment>();
    }

    /// <summary>Row of class PDRContentWidgetClassWidget.</summary>
    public class WidgetFragment : PandoraFragment
    {
        public WidgetFragment() : base("PDRContentWidgetClassWidget")
        {
        }

        public Guid Category
        {
            get => Get<Guid>("Category");
            set => Set("Category", value);
        }
    }
}
