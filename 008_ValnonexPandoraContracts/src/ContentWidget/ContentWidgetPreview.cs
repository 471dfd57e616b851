namespace Valnonex.Pandora.Contracts.ContentWidget
{

    /// <summary>
    /// Represent base widgets information
    /// </summary>
    public class ContentWidgetPreview : ContentWidgetBase
    {

        /// <summary>
        /// Get or sets Template custom provider.
        /// </summary>
        public ContentWidgetTemplateInfo Template{get;set;}
    }
}
