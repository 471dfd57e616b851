/*
 * Fetches the applications installed on one device from the device data web service and maps them
 * to MobileDeviceApplication objects. Calls go through the inherited ServiceProxy, whose client
 * this class builds in CreateServiceProxy, and carry a per-call context naming the connection's
 * user account. Service faults come back to the caller as MDMException, while the argument check
 * throws directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using talnerex.SPS.Connectors;
using System.ServiceModel;
using System.ServiceModel.Channels;
using AirWatchClient.Valnonex.MobileManagement.BizLogic.Api.DeviceDataService;
using Valnonex.MobileManagement.BizLogic.Api.DataContracts;

namespace Valnonex.MobileManagement.BizLogic.Api
{
    /// <summary>
    /// Wraps the DeviceDataService client.
    /// </summary>
    public class MobileDeviceDataService : ServiceBase<DeviceDataServiceClient, IDeviceDataService>
    {
        public MobileDeviceDataService(ServiceConnectionInfo info)
            : base(info, "DeviceDataServiceEndpoint")
        {
        }

        /// <summary>
        /// A new context is built on each read from ServiceConnectionInfo.UserAccount.
        /// </summary>
        private AWOperationContext OperationContext
        {
            get
            {
                return new AWOperationContext
                    {
                        Identity = new ServiceIdentity { Name = ServiceConnectionInfo.UserAccount }
                    };
            }
        }


        /// <summary>
        /// Gets device applications.
        /// </summary>
        /// <param name="deviceId">The device id.</param>
        /// <returns>Device application array.</returns>
        /// <exception cref="MDMException">
        /// Thrown if there is an error into MDM service.
        /// </exception>
        public MobileDeviceApplication[] GetDeviceApplications(int deviceId)
        {
            try
            {
                // Non-positive ids are rejected before the service is called, and the fault
                // handler below does not convert this exception.
                if (deviceId <= 0)
                {
                    throw new ArgumentNullException("deviceId");
                }

                // The device is identified by its id key alone. Each returned entry becomes one
                // application tagged with the requested deviceId, in the order the service
                // returned them.
                var apps = ServiceProxy.LoadDeviceApplicationList(
                    GetDeviceEntity(deviceId), OperationContext);
                var apiApps = new List<MobileDeviceApplication>();
                foreach (var app in apps)
                {
                    apiApps.Add(
                        new MobileDeviceApplication
                        {
                            Name = app.ApplicationName,
                            Version = app.Version,
                            DeviceId = deviceId,
                            BundleIdentifier = app.BundleIdentifier,
                            BundleSize = app.BundleSize,
                            LastSeen = app.LastSeen,
                            PublishedBy = app.PublishedBy
                        });
                }

                // An empty service list gives an empty array.
                return apiApps.ToArray();
            }
            catch (FaultException<AirWatchLoggedServiceException> fe)
            {
                // Only the fault detail is used, and its code, message and identifier become the
                // MDMException text.
                throw WrapAwException(fe.Detail);
            }
        }

        /// <summary>
        /// Creates the service proxy.
        /// </summary>
        /// <param name="binding">The binding.</param>
        /// <param name="remoteAddress">The remote address.</param>
        /// <returns></returns>
        protected override DeviceDataServiceClient CreateServiceProxy(Binding binding, EndpointAddress remoteAddress)
        {
            // Builds the DeviceDataService client from exactly the binding and address it is
            // given.
            return new DeviceDataServiceClient(binding, remoteAddress);
        }

        private static DeviceEntity GetDeviceEntity(int deviceId)
        {
            return new DeviceEntity
            {
                Id = new EntityKey
                {
                    Value = deviceId
                }
            };
        }

        /// <summary>
        /// The message carries the fault's ErrorCode, Message and Identifier, and the fault itself
        /// is not kept as an inner exception.
        /// </summary>
        private static MDMException WrapAwException(AirWatchLoggedServiceException awException)
        {
            return new MDMException(string.Format("An MDM API error occurred. Code: {0}. Message: '{1}'. Id: {2}", awException.ErrorCode, awException.Message, awException.Identifier));
        }
    }
}
