using System;

namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Base widget retrieval contract; the common widget service extends it.
    /// </summary>
    public interface IContentWidgetService
    {
        /// <summary>
        /// Retrieve content widget instance
        /// </summary>
        /// <param name="widgetId">Specified content widget id</param>
        /// <returns>Content widget instance dependent of it type (dialog, list etc)</returns>
        ContentWidgetBase GetWidget(Guid widgetId);

        /// <summary>
        /// Retrieve content widget instance with template as Layout property
        /// </summary>
        /// <param name="widgetId"></param>
        /// <returns></returns>
        ContentWidgetBase GetWidgetTemplate(Guid widgetId);

        /// <summary>
        /// Retrieve just transformed content widget instance
        /// </summary>
        /// <param name="widgetId"></param>
        /// <returns></returns>
        ContentWidgetBase GetWidgetTransform(Guid widgetId);
    }
}
