using System;

namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Generates preview and dialog layouts for a widget.
    /// </summary>
    public interface ILayoutGeneratorService
    {
        /// <summary>
        /// Clear all templates layout
        /// </summary>
        /// <param name="uiInfo">Generator information</param>
        /// <param name="widgetId"></param>
        void GeneratePreviewLayout(GenerateUiInfo uiInfo, Guid widgetId);

        /// <summary>
        /// Generation layout for each dialog
        /// </summary>
        /// <param name="uiInfo">Generator information</param>
        void GenerateDialogLayout(GenerateUiInfo uiInfo, Guid widgetId);
    }
}
