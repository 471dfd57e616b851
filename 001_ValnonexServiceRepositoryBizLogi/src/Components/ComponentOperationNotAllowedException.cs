/*
 * Supplies the component name as the single message format argument, or the component id as text
 * when the name is null.
 */
using System.Collections;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    public class ComponentOperationNotAllowedException : ComponentException
    {
        protected override IEnumerable GetMessageFormatParams()
        {
            return new[] {ComponentName ?? ComponentId.ToString()};
        }
    }
}
