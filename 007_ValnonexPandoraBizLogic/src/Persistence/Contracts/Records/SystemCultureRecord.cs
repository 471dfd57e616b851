using System;
using System.Linq;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts.Entities
{
    /// <summary>Stored object of the data layer; its fragments are the rows of its classes.</summary>
    public class SystemCultureRecord : PandoraRecord
    {
        public SystemCultureFragment Culture => Adapter?.GetFragment<SystemCultureFragment>();
    }

    /// <summary>Row of class SPSSystemCultureClassBase.</summary>
    public class SystemCultureFragment : PandoraFragment
    {
        public SystemCultureFragment() : base("SPSSystemCultureClassBase")
        {
        }

        public int Lcid
        {
            get => Get<int>("Lcid");
            set => Set("Lcid", value);
        }

        public string Name
        {
            get => Get<string>("Name");
            set => Set("Name", value);
        }
    }
}
