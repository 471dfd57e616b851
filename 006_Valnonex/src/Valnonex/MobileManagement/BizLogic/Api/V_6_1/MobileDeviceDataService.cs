/*
 * Loads the list of applications installed on one device from the device data service and maps
 * each entry to a MobileDeviceApplication. The request uses an id-only DeviceEntity and an
 * operation context carrying the connection's user account. Logged service faults are rethrown as
 * MDMException with a formatted message. The class also supplies its own proxy factory that builds
 * a DeviceDataServiceClient from a binding and an address.
 */
namespace Valnonex.MobileManagement.BizLogic.Api.V_6_1
{
    using AirWatchClient.Valnonex.MobileManagement.BizLogic.Api.DeviceDataService.V_6_1;
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using Valnonex.MobileManagement.BizLogic.Api.DataContracts;

    /// <summary>
    /// Extension to the AirWatch device data service, which provides methods to
    /// retrieve device applications.
    /// </summary>
    public class MobileDeviceDataService : ServiceBase<DeviceDataServiceClient, IDeviceDataService>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MobileDeviceDataService"/> class.
        /// </summary>
        /// <param name="info">The information.</param>
        public MobileDeviceDataService(ServiceConnectionInfo info)
            : base(info, "DeviceDataServiceEndpoint")
        {
        }

        /// <summary>
        /// A fresh context is created on each read, naming the connection's user account as the
        /// caller identity.
        /// </summary>
        private AWOperationContext OperationContext
        {
            get
            {
                return new AWOperationContext()
                {
                    Identity = new ServiceIdentity() { Name = ServiceConnectionInfo.UserAccount }
                };
            }
        }

        /// <summary>
        /// Gets all applications available on enrolled devices.
        /// </summary>
        public MobileDeviceApplication[] GetDeviceApplications(int deviceId)
        {
            try
            {
                // Zero or negative ids fail before the service is contacted. The catch below does
                // not intercept this exception.
                if (deviceId <= 0)
                {
                    throw new ArgumentNullException("deviceId");
                }

                var applications = this.ServiceProxy.LoadDeviceApplicationList(GetDeviceEntity(deviceId), this.OperationContext);
                var list = new List<MobileDeviceApplication>();
                // Applications map one-to-one in service order. DeviceId comes from the method
                // argument rather than from the response entry.
                foreach (var application in applications)
                {
                    list.Add(new MobileDeviceApplication()
                    {
                        Name = application.ApplicationName,
                        Version = application.Version,
                        DeviceId = deviceId,
                        BundleIdentifier = application.BundleIdentifier,
                        BundleSize = application.BundleSize,
                        LastSeen = application.LastSeen,
                        PublishedBy = application.PublishedBy
                    });
                }
                return list.ToArray();
            }
            catch (FaultException<AirWatchLoggedServiceException> fault)
            {
                // Only logged service faults are converted. Any other exception propagates as
                // thrown.
                throw WrapAwException(fault.Detail);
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
            // Constructs the typed client directly from the given binding and remote address.
            return new DeviceDataServiceClient(binding, remoteAddress);
        }

        /// <summary>
        /// Only the id key is set on the request entity.
        /// </summary>
        private static DeviceEntity GetDeviceEntity(int deviceId)
        {
            return new DeviceEntity()
            {
                Id = new EntityKey()
                {
                    Value = deviceId
                }
            };
        }

        /// <summary>
        /// The code, message and identifier from the fault detail are combined into a single
        /// message string.
        /// </summary>
        private static MDMException WrapAwException(AirWatchLoggedServiceException awException)
        {
            return new MDMException(
                string.Format(
                    "An MDM API error occurred. Code: {0}. Message: '{1}'. Id: {2}",
                    awException.ErrorCode,
                    awException.Message,
                    awException.Identifier));
        }
    }
}
