/*
 * Exception that only passes a caller-supplied message to the base Exception.
 */
using System;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    public class InvalidComponentTypeException : Exception
    {
        public InvalidComponentTypeException(string message) : base(message)
        {
        }
    }
}
