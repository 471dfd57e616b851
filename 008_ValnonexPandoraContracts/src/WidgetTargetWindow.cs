/*
 * Where a widget opens. Dialog is 0, which is also the default value.
 */
namespace Valnonex.Pandora.Contracts
{
    public enum WidgetTargetWindow
    {
        Dialog = 0,
        SideBar = 1
    }
}
