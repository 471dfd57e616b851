/*
 * Dialog widget behavior that passes PDRContentWidgetTypeDialog as the entity name, so default
 * priorities are computed among dialogs whose UsedInTypePDRContentWidgetTypeDialog column is set.
 */
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Contracts.ContentWidget.Layout;
using Valnonex.Pandora.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.Behaviors
{
    public class ContentWidgetDialogBehavior : ContentWidgetDialogBaseBehavior<ContentWidgetDialogRecord>
    {
        public ContentWidgetDialogBehavior(IDependencyResolver resolver)
            : base(resolver, "PDRContentWidgetTypeDialog")
        {
        }
    }
}
