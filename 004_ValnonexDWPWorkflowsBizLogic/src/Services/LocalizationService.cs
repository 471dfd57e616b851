/*
 * Gets a localized string by id from the widget localization service and fills its
 * composite-format items, such as {0}, with the given parameters through string.Format.
 */
using Valnonex.DWP.Workflows.Contracts.Services;
using Valnonex.Pandora.Contracts;
using System;

namespace Valnonex.DWP.Workflows.BizLogic.Services
{
    public class LocalizationService : ILocalizationService
    {
        private readonly IWidgetLocalization widgetLocalization;

        public LocalizationService(IWidgetLocalization widgetLocalization)
        {
            this.widgetLocalization = widgetLocalization;
        }

        public string LocalizeString(Guid localizedStringId, params object[] parameters)
        {
            // A localized text whose braces are not valid format items makes string.Format throw a
            // FormatException.
            return string.Format(widgetLocalization.GetLocalString(localizedStringId), parameters);
        }
    }
}
