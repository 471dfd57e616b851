/*
 * Lists which devices an action shows on; All is zero, the default.
 */
namespace Valnonex.Pandora.Contracts
{
    public enum ActionDeviceVisibility
    {
        All = 0,
        DesktopOnly = 1,
        MobileOnly = 2,
    }
}
