/*
 * Declares setting the current principal from a user object id or from an IPrincipal, and reading
 * the current principal.
 */
using System.Security.Principal;

namespace Valnonex.Pandora.Contracts.Security
{
    public interface IPrincipalManager
    {
        void SetPrincipal(System.Guid userObjectId);

        void SetPrincipal(IPrincipal principal);

        IPrincipal GetCurrentPrincipal();
    }
}
