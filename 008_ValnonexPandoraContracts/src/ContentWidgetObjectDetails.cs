/*
 * An object-details widget that adds nothing to its dialog base beyond fixing WidgetType on
 * construction.
 */
namespace Valnonex.Pandora.Contracts
{
	public class ContentWidgetObjectDetails : ContentWidgetDialogBase
	{
		public ContentWidgetObjectDetails()
		{
			WidgetType = ContentWidgetType.ObjectDetails;
		}
	}
}
