using System;

namespace Valnonex.Pandora.Contracts.ContentWidget
{

    /// <summary>
    /// Represent Document Template Widget information
    /// </summary>
    public class ContentWidgetDocumentTemplate : ContentWidgetBase
    {

        /// <summary>
        /// Tags every new instance as a document template, so callers need not set WidgetType
        /// themselves.
        /// </summary>
        public ContentWidgetDocumentTemplate()
        {
            WidgetType = ContentWidgetType.DocumentTemplate;
        }

        /// <summary>
        /// Optional property, SkinId for this document preview
        /// </summary>
        public Guid? SkinId { get; set; }

        /// <summary>
        /// Custom properties, build to mimic email
        /// </summary>
        public ContentWidgetEmailProperty[] Properties { get; set; }
    }
}
