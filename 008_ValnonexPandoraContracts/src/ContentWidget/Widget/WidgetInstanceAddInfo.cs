/*
 * Adds an array of full localization strings to the fields inherited from WidgetInstanceInfo.
 */
using Valnonex.Pandora.Contracts.Internationalization;

namespace Valnonex.Pandora.Contracts.ContentWidget.Widget;

public class WidgetInstanceAddInfo : WidgetInstanceInfo
{
    public LocalizationStringFull[] FullLocalization { get; set; }
}
