/*
 * Defines the not-found error, supplying the component id as its only message format argument.
 */
using System.Collections;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    public class ComponentNotFoundException : ComponentException
    {
        protected override IEnumerable GetMessageFormatParams()
        {
            return new[] { ComponentId };
        }
    }
}
