/*
 * A workspace with a title, an activation flag, role ids and a nullable Visibility that may be
 * left unset.
 */
using System;

namespace Valnonex.Pandora.Contracts.Workspace
{
    public class WorkspaceInfo
    {
        public Guid Id { get; set; }

        public string Title { get; set; }

        public int? Visibility { get; set; }

        public bool Activated { get; set; }

        public Guid[] Roles { get; set; }
    }
}
