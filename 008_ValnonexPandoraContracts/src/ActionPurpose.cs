/*
 * Names what an action is for; numbering starts at one, so zero matches no member.
 */
namespace Valnonex.Pandora.Contracts
{
    public enum ActionPurpose
    {
        Create = 1,
        Edit = 2,
        Delete = 3,
    }
}
