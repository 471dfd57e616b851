using Valnonex.Pandora.Contracts.ContentWidget;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Stored widget categories (PDRWidgetCategoryType).</summary>
    public interface IWidgetCategoryRepository
    {
        /// <summary>Every category, ordered by title.</summary>
        WidgetCategoryInfo[] GetAll();
    }
}
