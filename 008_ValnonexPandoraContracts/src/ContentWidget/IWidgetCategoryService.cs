/*
 * Declares a lookup that returns all widget categories as an array, plus a cache reset.
 */
namespace Valnonex.Pandora.Contracts.ContentWidget
{
    public interface IWidgetCategoryService
    {
        WidgetCategoryInfo[] Get();
        void ResetCache();
    }
}
