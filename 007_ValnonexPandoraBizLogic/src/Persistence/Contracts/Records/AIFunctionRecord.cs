using System;
using System.Linq;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts.Entities
{
    /// <summary>Stored object of the data layer; its fragments are the rows of its classes.</summary>
    public class AIFunctionRecord : PandoraRecord
    {
        public AIFunctionFragment Function => Adapter?.GetFragment<AIFunctionFragment>();
    }

    /// <summary>Row of class DWPAIFunctionClassBase.</summary>
    public class AIFunctionFragment : PandoraFragment
    {
        public AIFunctionFragment() : base("DWPAIFunctionClassBase")
        {
        }

        public string Name
        {
            get => Get<string>("Name");
            set => Set("Name", value);
        }
    }
}
