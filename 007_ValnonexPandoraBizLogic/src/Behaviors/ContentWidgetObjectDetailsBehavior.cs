/*
 * Hands the object-details widget record to the shared dialog widget behavior, passing the fixed
 * type name "PDRContentWidgetTypeObjectDetails".
 */
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.Behaviors
{
    public class ContentWidgetObjectDetailsBehavior : ContentWidgetDialogBaseBehavior<ContentWidgetObjectDetailsRecord>
    {
        public ContentWidgetObjectDetailsBehavior(IDependencyResolver resolver) : base(resolver, "PDRContentWidgetTypeObjectDetails")
        {
        }
    }
}
