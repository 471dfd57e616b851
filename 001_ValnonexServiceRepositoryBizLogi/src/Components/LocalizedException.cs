/*
 * An exception whose Message is either a given text or, when none is given, a localized resource
 * named Message formatted with the parameters a subclass supplies.
 */
using System;
using System.Collections;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    public class LocalizedException : ApplicationException
    {
        private readonly string _message;

        public LocalizedException()
        {
        }

        protected LocalizedException(string message)
        {
            _message = message;
        }

        public override string Message
        {
            get
            {
                return _message ?? LocalizationHelper.GetResourceString(this, "Message", GetMessageFormatParams());
            }
        }

        /// <summary>
        /// Returns null by default, meaning no format arguments.
        /// </summary>
        protected virtual IEnumerable GetMessageFormatParams()
        {
            return null;
        }
    }
}
