/*
 * Picks the ILocationGroupMobileDevices implementation for one connection. A non-empty
 * ImportServiceGatewayType setting overrides everything and names the type to create. Otherwise
 * the connection's Version selects the 5.17 or the 6.1 API class, and either one receives the
 * connection info and the optional filter criteria.
 */
using System;
using talnerex.SPS.Instrumentation;
using Valnonex.MobileManagement.BizLogic.Configuration;
using Valnonex.MobileManagement.BizLogic.Api;

namespace Valnonex.MobileManagement.BizLogic.Api
{
    public static class LocationGroupImportGatewayFactory
    {
        public static ILocationGroupMobileDevices GetLocationGroupImportGateway(ServiceConnectionInfo info)
        {
            return GetLocationGroupImportGateway(info, null);
        }

        public static ILocationGroupMobileDevices GetLocationGroupImportGateway(ServiceConnectionInfo info, Api.DataContracts.MobileDeviceImportFilterCriteria filterCriteria)
        {
            var xmlValue = EnvironmentConfiguration.ImportServiceGatewayType;
            // An absent or empty setting leads to choosing by version, and a version other than
            // the two handled throws.
            if (string.IsNullOrEmpty(xmlValue) )
            {
                if (info.Version == AirWatchVersion.AirWatch_5_17)
                {
                    return new Api.LocationGroupMobileDevices(info, filterCriteria);
                }
                else if (info.Version == AirWatchVersion.AirWatch_6_1)
                {
                    return new Api.V_6_1.LocationGroupMobileDevices(info, filterCriteria);
                }
                else
                {
                    throw new Exception("Unknown version");
                }
            }
            else
            {
                // The configured type is created through its parameterless constructor, so info
                // and filterCriteria are not passed to it; a name Type.GetType cannot resolve
                // yields null, and CreateInstance then throws.
                Type t = Type.GetType(xmlValue);
                return (ILocationGroupMobileDevices)Activator.CreateInstance(t);
            }
        }
    }
}
