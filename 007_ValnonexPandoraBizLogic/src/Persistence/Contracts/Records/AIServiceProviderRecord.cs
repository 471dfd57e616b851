using System;
using System.Linq;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts.Entities
{
    /// <summary>Stored object of the data layer; its fragments are the rows of its classes.</summary>
    public class AIServiceProviderRecord : PandoraRecord
    {
        public AIServiceProviderFragment Provider => Adapter?.GetFragment<AIServiceProviderFragment>();
    }

    /// <summary>Row of class DWPAIServiceProviderClassBase.</summary>
    public class AIServiceProviderFragment : PandoraFragment
    {
        public AIServiceProviderFragment() : base("DWPAIServiceProviderClassBase")
        {
        }

        public string Name
        {
            get => Get<string>("Name");
            set => Set("Name", value);
        }
    }
}
