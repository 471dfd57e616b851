// Stand-in for the application platform: the principal the platform puts on the thread of a request.
using System;
using System.Linq;
using System.Security.Principal;
using System.Threading;

namespace talnerex.SPS.Security
{
    public class SpsPrincipal : IPrincipal, Valnonex.Contracts.Common.Security.IM42Principal
    {
        private readonly string[] _roles;

        public SpsPrincipal(SpsIdentity identity, string[] roles)
        {
            Identity = identity;
            _roles = roles ?? new string[0];
        }

        /// <summary>
        /// The principal on the current thread; else the user the settings SpsUserName, SpsUserObjectID and
        /// SpsUserFragmentID name (the Host's signed-in user); else null.
        /// </summary>
        public static SpsPrincipal Current => Thread.CurrentPrincipal as SpsPrincipal ?? FromSettings();

        internal static SpsPrincipal FromSettings()
        {
            string name = Stubs.StubSettings.Get("SpsUserName");
            if (string.IsNullOrEmpty(name)) return null;
            Guid.TryParse(Stubs.StubSettings.Get("SpsUserObjectID"), out Guid objectId);
            Guid.TryParse(Stubs.StubSettings.Get("SpsUserFragmentID"), out Guid fragmentId);
            Guid.TryParse(Stubs.StubSettings.Get("SpsUserOrgUnit"), out Guid orgUnit);
            Guid.TryParse(Stubs.StubSettings.Get("SpsUserLocation"), out Guid location);
            return new SpsPrincipal(new SpsIdentity(name, objectId, fragmentId, Guid.Empty, Guid.Empty), new string[0]) { OrgUnit = orgUnit, Location = location };
        }

        /// <summary>The interactive user behind the request: this principal (no impersonation here).</summary>
        public SpsPrincipal InteractivePrincipal => this;

        public SpsIdentity Identity { get; }

        /// <summary>The same as <see cref="Identity"/>.</summary>
        public SpsIdentity M42Identity => Identity;

        public string[] Roles => _roles;

        /// <summary>The user's organisational unit (Guid.Empty when none).</summary>
        public Guid OrgUnit { get; set; }

        /// <summary>The user's location (Guid.Empty when none).</summary>
        public Guid Location { get; set; }

        IIdentity IPrincipal.Identity => Identity;

        public bool IsInRole(string role) => _roles.Contains(role, StringComparer.OrdinalIgnoreCase);
    }
}
