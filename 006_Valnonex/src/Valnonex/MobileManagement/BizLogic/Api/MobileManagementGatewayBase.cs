using System;
using Valnonex.MobileManagement.BizLogic.Api.DataContracts;
using talnerex.SPS.Instrumentation;

namespace Valnonex.MobileManagement.BizLogic.Api
{
    /// <summary>
    /// Base of the gateways to an AirWatch location: holds the connection settings and finds the
    /// configured parent location group through the location group service of the location's version.
    /// </summary>
    public abstract class MobileManagementGatewayBase : IDisposable
    {
        private static readonly ILogger _log = LoggerManager.GetLog();

        /// <summary>
        /// The parent group is asked for once per gateway and kept until it is disposed.
        /// </summary>
        private MobileLocationGroupWithChildren _parentLocationGroup;

        protected MobileManagementGatewayBase(ServiceConnectionInfo info)
        {
            ServiceConnectionInfo = info;
        }

        public ServiceConnectionInfo ServiceConnectionInfo { get; private set; }

        /// <summary>
        /// The name of the location group the gateway works under, as set on the connector location.
        /// </summary>
        public string ParentLocationGroupName => ServiceConnectionInfo.LocationGroupName;

        protected ILogger Logger => _log;

        /// <summary>
        /// Returns the configured location group with its children, or null when the service does
        /// not know it in the user's context.
        /// </summary>
        protected MobileLocationGroupWithChildren GetParentLocationGroup()
        {
            if (_parentLocationGroup == null)
            {
                if (ServiceConnectionInfo.Version == AirWatchVersion.AirWatch_6_1)
                {
                    using (var service = new V_6_1.MobileLocationGroupService(ServiceConnectionInfo))
                        _parentLocationGroup = service.GetLocationGroupsHierarchy();
                }
                else
                {
                    using (var service = new MobileLocationGroupService(ServiceConnectionInfo))
                        _parentLocationGroup = service.GetLocationGroupsHierarchy();
                }
            }
            return _parentLocationGroup;
        }

        public void Dispose()
        {
            _parentLocationGroup = null;
        }
    }
}
