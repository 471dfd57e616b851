/*
 * A dialog widget with add-action, priority and visibility settings; its constructor marks the
 * instance as ContentWidgetType.Dialog.
 */
namespace Valnonex.Pandora.Contracts
{
    public class ContentWidgetDialog : ContentWidgetDialogBase
    {
        public int Purpose { get; set; }
        public int Priority { get; set; }
        public string IconAdd { get; set; }
        public string EntityIcon { get; set; }
        public string EntityColor { get; set; }
        public int AddActionPosition { get; set; }
        public string VisibilityCondition { get; set; }


        public ContentWidgetDialog()
        {
            WidgetType = ContentWidgetType.Dialog;
        }
    }
}
