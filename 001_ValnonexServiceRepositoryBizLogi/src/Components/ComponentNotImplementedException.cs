/*
 * Exception that only passes a caller-supplied message on; CanRegister throws it for missing or
 * unusable implementations.
 */
using System;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    public class ComponentNotImplementedException : Exception
    {
        public ComponentNotImplementedException(string message) : base(message)
        {
        }
    }
}
