using System;
using System.Linq;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Stored control descriptor; a descriptor with a custom template also has a content widget fragment.</summary>
    public class ControlDescriptorRecord : PandoraRecord
    {
        public ControlDescriptorFragment ControlDescriptor => Adapter?.GetFragment<ControlDescriptorFragment>();

        public ContentWidgetFragment ContentWidgetBase => Adapter?.GetFragment<ContentWidgetFragment>();
    }

    /// <summary>Row of class PDRControlDescriptorClassBase.</summary>
    public class ControlDescriptorFragment : PandoraFragment
    {
        public ControlDescriptorFragment() : base("PDRControlDescriptorClassBase")
        {
        }

        public string Name
        {
            get => Get<string>("Name");
            set => Set("Name", value);
        }
    }
}
