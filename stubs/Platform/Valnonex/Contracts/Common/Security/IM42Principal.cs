// Stand-in for the application platform: the platform's principal on a request thread, with the interactive user behind it.
using System.Security.Principal;
using talnerex.SPS.Security;

namespace Valnonex.Contracts.Common.Security
{
    public interface IM42Principal : IPrincipal
    {
        SpsPrincipal InteractivePrincipal { get; }
    }
}
