using System;
using System.Linq;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts.Entities
{
    /// <summary>Stored object of the data layer; its fragments are the rows of its classes.</summary>
    public class StructureRecord : PandoraRecord
    {
        public StructureFragment Structure => Adapter?.GetFragment<StructureFragment>();
    }

    /// <summary>Row of class PDRContentStructureClassBase.</summary>
    public class StructureFragment : PandoraFragment
    {
        public StructureFragment() : base("PDRContentStructureClassBase")
        {
        }

        public string Name
        {
            get => Get<string>("Name");
            set => Set("Name", value);
        }
    }
}
