/*
 * Builds and owns a WCF client proxy for one AirWatch service over WSHttpBinding, and manages the
 * lifetime of its channel. A derived class supplies the proxy and contract types and the service
 * name. The constructor stores the connection info and the name, then sets up security, the
 * endpoint URL and a machine-store client certificate before any call is made. Open only opens a
 * channel that is not already Opened, while Close and Dispose end the channel with Close, or with
 * Abort after a fault or failure.
 */
using Valnonex.MobileManagement.BizLogic.Configuration;
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Security;
using System.ServiceModel.Security.Tokens;
using talnerex.SPS.DataLayer;
using talnerex.SPS.Instrumentation;
using talnerex.SPS.Connectors.Engine;

namespace Valnonex.MobileManagement.BizLogic.Api
{
    /// <summary>
    /// Base class for wcf service
    /// </summary>
    /// <typeparam name="TServiceProxyType">     
    /// represent the class of the target wcf proxy class
    /// </typeparam>
    /// <typeparam name="TServiceInterface">
    /// represent the interface of the target service interface.
    /// </typeparam>
    public abstract class ServiceBase<TServiceProxyType, TServiceInterface> : IDisposable
        where TServiceProxyType : ClientBase<TServiceInterface>, new()
        where TServiceInterface : class
    {
        #region [Fields]

        /// <summary>
        /// Static fields of a generic class exist once per closed type, so each pair of proxy and
        /// interface types holds its own logger.
        /// </summary>
        static ILogger _log = LoggerManager.GetLog();

        /// <summary>
        /// Service proxy Client instance
        /// </summary>
        private TServiceProxyType _serviceClient;

        /// <summary>
        /// Resolved in the constructor from GetType(), so the helper is keyed to the concrete
        /// derived class rather than to ServiceBase.
        /// </summary>
        protected readonly Valnonex.Resources.ResHelper _res;

        #endregion

        #region [Properties]

        #region [Protected Properties]
        
        protected TServiceProxyType ServiceProxy
        {
            get { return this._serviceClient; }
        }

        protected ILogger Log
        {
            get { return ServiceBase<TServiceProxyType, TServiceInterface>._log; }
        }
        #endregion

        #region [Public Properties]

        /// <summary>
        /// The name of the service
        /// </summary>
        public string ServiceName { get; private set; }

        /// <summary>
        /// Represent the client site configuration
        /// </summary>
        public ServiceConnectionInfo ServiceConnectionInfo { get; private set; }

        /// <summary>
        /// exposed the current communication state of the client channel object.
        /// </summary>
        public CommunicationState State
        {
            get { return ServiceProxy.State; }
        }

        #endregion

        #endregion

        #region [Constructor]

        protected ServiceBase(ServiceConnectionInfo info, string serviceName)
        {
            this._res = Valnonex.Resources.GRM.GetHelper(GetType());
            this.ServiceName = serviceName;
            this.ServiceConnectionInfo = info;
            // Runs last because InitializeServiceProxy reads ServiceName and
            // ServiceConnectionInfo; it also calls the virtual CreateServiceProxy, so an override
            // runs before any derived constructor body.
            this.InitializeServiceProxy();
        }

        #endregion

        #region [Public Methods]
        /// <summary>
        /// Open the client channel connection.
        /// </summary>
        public virtual void Open()
        {
            // Open is skipped when the channel is already Opened, so repeated calls do not reopen
            // it.
            if (this.ServiceProxy.State != CommunicationState.Opened)
            {
                this.ServiceProxy.Open();
            }
        }

        /// <summary>
        /// Close the client channel connection.
        /// </summary>
        public virtual void Close()
        {
            if (this.ServiceProxy != null)
            {
                Log.Debug($"AirWatch service state: {ServiceProxy.State}");
                // A faulted channel cannot be closed gracefully, so it is aborted; a channel that
                // is already Closed needs nothing.
                if (this.ServiceProxy.State == CommunicationState.Faulted)
                {
                    this.ServiceProxy.Abort();
                }
                else if (this.ServiceProxy.State != CommunicationState.Closed)
                {
                    // A graceful Close can fail with a communication error or time out; in either
                    // case the code falls back to Abort so the channel is still released, while
                    // other exceptions propagate.
                    try
                    {
                        this.ServiceProxy.Close();
                        Log.Debug("AirWatch service closed");
                    }
                    catch (CommunicationException)
                    {
                        this.ServiceProxy.Abort();
                    }
                    catch (TimeoutException)
                    {
                        this.ServiceProxy.Abort();
                    }
                }
            }
        }
        #endregion
        #region [Private Methods]

        /// <summary>
        /// Inntialize the wcf binding and wcf endpointAddress.
        /// </summary>
        private void InitializeServiceProxy()
        {
            WSHttpBinding serviceWsBinding = new WSHttpBinding();

            // For HTTPS the transport carries encryption and the message carries the client
            // credential, with service credential negotiation; plain HTTP relies on message-level
            // security alone.
            if (this.ServiceConnectionInfo.Protocol == TransportProtocols.Https)
            {
                serviceWsBinding.Security.Mode = SecurityMode.TransportWithMessageCredential;
                serviceWsBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
                serviceWsBinding.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.None;
                serviceWsBinding.Security.Message.NegotiateServiceCredential = true;
                serviceWsBinding.Security.Message.AlgorithmSuite = System.ServiceModel.Security.SecurityAlgorithmSuite.Default;
            }
            else
            {
                serviceWsBinding.Security.Mode = SecurityMode.Message;
            }
            // Response size is effectively uncapped, so the binding does not reject large replies;
            // MTOM is used to encode binary content.
            serviceWsBinding.MaxReceivedMessageSize = Int32.MaxValue;
            // This is set after the branch, so both security modes authenticate the client with
            // the certificate loaded below.
            serviceWsBinding.Security.Message.ClientCredentialType = MessageCredentialType.Certificate;
            serviceWsBinding.MessageEncoding = WSMessageEncoding.Mtom;

            string remoteAddressString = String.Format("{0}://{1}:{2}/AirWatchServices/{3}.svc", this.ServiceConnectionInfo.Protocol, this.ServiceConnectionInfo.Host, this.ServiceConnectionInfo.Port, this.ServiceName);
            // WCF checks the service's credential against this DNS identity name.
            var endpointAddress = new EndpointAddress(new Uri(remoteAddressString), new DnsEndpointIdentity("AW API Server"));
            _serviceClient = CreateServiceProxy(serviceWsBinding, endpointAddress);

            // The certificate is looked up by thumbprint in the local machine's personal store;
            // SetCertificate throws when nothing matches, so a wrong thumbprint makes construction
            // fail.
            _serviceClient.ClientCredentials.ClientCertificate.SetCertificate(System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine,
                System.Security.Cryptography.X509Certificates.StoreName.My,
                System.Security.Cryptography.X509Certificates.X509FindType.FindByThumbprint,
                this.ServiceConnectionInfo.CertificateThumbprint);
        }

        protected virtual TServiceProxyType CreateServiceProxy(Binding binding, EndpointAddress remoteAddress)
        {
            var containerType = typeof(TServiceProxyType);
            // TServiceProxyType needs a public constructor taking (Binding, EndpointAddress),
            // otherwise CreateInstance throws; override this method to build the proxy another
            // way.
            return (TServiceProxyType)Activator.CreateInstance(containerType, binding, remoteAddress);
        }

        #endregion

        #region [Implementing interface IDispose]
        /// <summary>
        /// Provide implicit support for dispose pattern in the 
        /// current service clent object.
        /// </summary>
        public void Dispose()
        {
            // Dispose delegates to Close, so a using block closes or aborts the channel in the
            // same way.
            this.Close();
        }
        #endregion
    }
}
