using Valnonex.Pandora.Contracts;

namespace Valnonex.Pandora.BizLogic.ContentWidget.Customization
{
    /// <summary>A view to update together with the add/update/delete lists of its customizations.</summary>
    public class UpdateTemplateViewInfo : ContentWidgetViewInfo
    {
        public UpdateTemplateViewInfo(ContentWidgetViewInfo view) : base(view)
        {
        }

        public Changes<TemplateViewCustomization> TemplateViewCustomizations { get; set; }
    }
}
