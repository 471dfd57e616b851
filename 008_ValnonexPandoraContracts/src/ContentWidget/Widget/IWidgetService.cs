/*
 * Declares a lookup that returns all widget infos as an array, plus a cache reset.
 */
namespace Valnonex.Pandora.Contracts.ContentWidget.Widget
{
    public interface IWidgetService
    {
        WidgetInfo[] Get();
        void ResetCache();
    }
}
