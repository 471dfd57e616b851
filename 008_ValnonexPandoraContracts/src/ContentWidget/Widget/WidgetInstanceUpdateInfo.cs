/*
 * Lists the widget instance fields that an update can carry. Value-type fields are nullable, so a
 * null can mark a field that was not supplied.
 */
using System;
using Valnonex.Pandora.Contracts.Internationalization;

namespace Valnonex.Pandora.Contracts.ContentWidget.Widget;

public class WidgetInstanceUpdateInfo
{
	public string Title { get; set; }

	public string Configuration { get; set; }

	public int? Priority { get; set; }

	public bool? Hidden { get; set; }

	public Guid? Widget { get; set; }

	public int? Width { get; set; }

	public int? Height { get; set; }

	/// <summary>
	/// Carries full localization strings alongside the title.
	/// </summary>
	public LocalizationStringFull[] FullLocalization { get; set; }
}
