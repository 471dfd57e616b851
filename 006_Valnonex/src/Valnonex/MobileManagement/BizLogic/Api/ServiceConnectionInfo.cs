using Valnonex.MobileManagement.BizLogic.Configuration;
using System;

namespace Valnonex.MobileManagement.BizLogic.Api
{
    /// <summary>
    /// Exposed all the necessary setting for a AirWatch location to connect, proccess and 
    /// reply with a client application feedback.
    /// </summary>
    public class ServiceConnectionInfo
    {
        ///<summary>
        ///Initialize a new instance of the<see cref="ServiceConnectionInfo"/> class.
        /// The new instandce is initialize with default value.
        ///</summary>
        public ServiceConnectionInfo()
        {
            this.Protocol = TransportProtocols.Http;
        }

        private int _port = -1;
        /// <summary>
        /// Default = 80 http, 443 https for transportProtocol http, https.
        /// </summary>
        public int Port
        {
            get
            {
                if(_port < 0)
                {
                    return Protocol == TransportProtocols.Http ? 80 : 443;
                }
                else
                {
                    return _port;
                }
            }
            set { this._port = value; }
        }
        /// <summary>
        /// Get / Set Server host name.
        /// </summary>
        public string Host { get; set; }
        /// <summary>
        /// Get / Set AirWatchSite Tranport protocol
        /// </summary>
        public TransportProtocols Protocol { get; set; }
        /// <summary>
        /// Get / Set Mdm user login Name. This is only required when using the http protocol.
        /// </summary>
        public string UserAccount { get; set; }
        /// <summary>
        /// Get / Set certificate thummbprint
        /// </summary>
        public string CertificateThumbprint { get; set; }
        /// <summary>
        /// Get / Set location group name.
        /// </summary>
        public string LocationGroupName { get; set; }
        /// <summary>
        /// Authentication User inof
        /// </summary>
        public string Authentication { get; set; }
        /// <summary>
        /// Used AirWatchVersion
        /// </summary>
        public AirWatchVersion Version { get; set; }
        /// <summary>
        /// AirWatch loc fragment name
        /// </summary>
        public string LocationName { get; set; }
        public Settings Settings { get; set; }
    }
}
