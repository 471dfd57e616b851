/*
 * Reports a component in a given state, formatting its message with the component's name, or its
 * id when no name is set, and the current state.
 */
using System.Collections;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    public class ComponentInInvalidStateException : ComponentException
    {
        public Contracts.DataContracts.ComponentState CurrentState { get; set; }
        protected override IEnumerable GetMessageFormatParams()
        {
            return new[] { this.ComponentName ?? this.ComponentId.ToString(), this.CurrentState.ToString() };
        }
    }
}
