/*
 * Adds no members; login settings reuse the inherited Saml2Settings shape unchanged.
 */
using Valnonex.Contracts.Common.Auth;

namespace Valnonex.Pandora.Contracts
{
    public class DirectoryLoginSettings : Saml2Settings
    {
    }
}
