// Stand-in for the application platform.
using System;

namespace Valnonex.Common
{
    /// <summary>
    /// An error of the application server with an optional resource key; Message is the text
    /// formatted with its arguments.
    /// </summary>
    public class PandoraException : Exception
    {
        public PandoraException(string message) : base(message)
        {
        }
    
        public PandoraException(string key, string message, params object[] args) : this(false, key, message, args)
        {
        }
    
        public PandoraException(bool isUserFriendlyMessage, string messageId, string mesasageDefaultTemplate, params object[] args)
            : base(args != null && args.Length > 0 ? string.Format(mesasageDefaultTemplate, args) : mesasageDefaultTemplate)
        {
            IsUserError = isUserFriendlyMessage;
            Key = messageId;
        }
    
        public PandoraException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public PandoraException(Exception innerException) : base(innerException?.Message, innerException)
        {
        }
    
        public string Key { get; }
    
        public bool IsUserError { get; }
    }
}
