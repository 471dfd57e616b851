// Stand-in for the application platform.
using System;

namespace Valnonex.Contracts.Common.Auth
{
    /// <summary>SAML 2 sign-in settings of a tenant (plain data).</summary>
    public class Saml2Settings
    {
        public bool Enabled { get; set; }
        public string TenantId { get; set; }
        public string EntityId { get; set; }
        public string IdentityProviderUrl { get; set; }
        public string Certificate { get; set; }
    }
}
