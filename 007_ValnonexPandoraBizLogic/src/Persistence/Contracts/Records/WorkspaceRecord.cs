using System;
using System.Linq;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts.Entities
{
    /// <summary>Stored object of the data layer; its fragments are the rows of its classes.</summary>
    public class WorkspaceRecord : PandoraRecord
    {
        public WorkspaceFragment Workspace => Adapter?.GetFragment<WorkspaceFragment>();
    }

    /// <summary>Row of class ESMWorkspaceClassBase.</summary>
    public class WorkspaceFragment : PandoraFragment
    {
        public WorkspaceFragment() : base("ESMWorkspaceClassBase")
        {
        }

        public string Name
        {
            get => Get<string>("Name");
            set => Set("Name", value);
        }
    }
}
