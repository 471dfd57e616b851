using System;
using System.Linq;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Stored object of the data layer; its fragments are the rows of its classes.</summary>
    public class ServerRecord : PandoraRecord
    {
        public ServerFragment Server => Adapter?.GetFragment<ServerFragment>();
    }

    /// <summary>Row of class PLSLWebServerClassBase.</summary>
    public class ServerFragment : PandoraFragment
    {
        public ServerFragment() : base("PLSLWebServerClassBase")
        {
        }

        public string Name
        {
            get => Get<string>("Name");
            set => Set("Name", value);
        }

        public string Url
        {
            get => Get<string>("Url");
            set => Set("Url", value);
        }
    }
}
