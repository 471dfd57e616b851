/*
 * Binds the base content widget behavior to document template records and adds no logic beyond
 * passing the resolver on.
 */
using System.IO.Compression;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Persistence.Contracts.Entities;
using Valnonex.Hosting.Contracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.Behaviors
{
    public class ContentWidgetDocumentTemplateBehavior : ContentWidgetBaseBehavior<ContentWidgetDocumentTemplateRecord>
    {
        public ContentWidgetDocumentTemplateBehavior(IDependencyResolver resolver) : base(resolver)
        { }
    }
}
