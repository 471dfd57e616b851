/*
 * Exception for MDM errors, with message and inner-exception constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Valnonex.MobileManagement.BizLogic
{
    [Serializable()]
    public class MDMException : System.Exception
    {
        public MDMException(string message) : base(message)
        { }

        public MDMException(string message, Exception inner): base(message, inner)
        { }

        /// <summary>
        /// Rebuilds the exception from SerializationInfo; it adds no fields, so the base class
        /// restores everything.
        /// </summary>
        protected MDMException(SerializationInfo info, StreamingContext context) : base(info, context)
        {}
    }
}
