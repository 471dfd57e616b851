using System;
using System.Linq;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Stored object of the data layer; its fragments are the rows of its classes.</summary>
    public class ServiceRecord : PandoraRecord
    {
        public ServiceFragment Service => Adapter?.GetFragment<ServiceFragment>();
    }

    /// <summary>Row of class PLSLServiceClassBase.</summary>
    public class ServiceFragment : PandoraFragment
    {
        public ServiceFragment() : base("PLSLServiceClassBase")
        {
        }

        public string Name
        {
            get => Get<string>("Name");
            set => Set("Name", value);
        }

        public string ServiceType
        {
            get => Get<string>("ServiceType");
            set => Set("ServiceType", value);
        }

        public Guid Server
        {
            get => Get<Guid>("Server");
            set => Set("Server", value);
        }
    }
}
