/*
 * Represents a failed report deployment as an exception that can wrap a SOAP fault. The SOAP
 * constructor takes its text from the fault detail's "Message" element, or from the fault's own
 * message if that is missing or empty. Message and ToString then prefer this SOAP data over the
 * base values.
 */
using System;
using System.Web.Services.Protocols;

namespace Valnonex.ReportingServices.Services
{
    /// <summary>
    /// Diese Exception wird geworfen, 
    /// wenn das Deployment von Reports fehlgeschlagen ist.
    /// </summary>
    public class DeployReportsException : Exception
    {
        private SoapException _soapEx;
        private String _soapMessage;

        public DeployReportsException()
        { }

        public DeployReportsException(String message) : base(message)
        { }

        public DeployReportsException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Null is passed as the base message, so Message must rely on _soapMessage.
        /// </summary>
        public DeployReportsException(SoapException soapEx)
            : base(null, soapEx)
        {
            _soapEx = soapEx;
            // If Detail has no "Message" child, the indexer yields null and the resulting
            // exception is swallowed here.
            try
            {
                if (soapEx.Detail != null)
                {
                    _soapMessage = soapEx.Detail["Message"].InnerXml;
                }
            }
            catch
            { }

            if (String.IsNullOrEmpty(_soapMessage))
            {
                _soapMessage = soapEx.Message;
            }
        }

        public override String Message
        {
            get
            {
                if (String.IsNullOrEmpty(_soapMessage))
                {
                    return base.Message;
                }
                else
                {
                    return _soapMessage;
                }
            }
        }

        /// <summary>
        /// With a wrapped fault this returns the fault's text, not this exception's own type and
        /// stack trace.
        /// </summary>
        public override String ToString()
        {
            if (_soapEx == null)
            {
                return base.ToString();
            }
            else
            {
                return _soapEx.ToString();
            }
        }
    }
}
