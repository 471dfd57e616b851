/*
 * Declares a disposable source that returns a location group's devices, configuration profiles,
 * groups and applications, each as a list.
 */
using System;
using System.Collections.Generic;
using Valnonex.MobileManagement.BizLogic.Api.DataContracts;


namespace Valnonex.MobileManagement.BizLogic.Api
{
    /// <summary>
    /// Inheriting IDisposable lets callers release it with a using block.
    /// </summary>
    public interface ILocationGroupMobileDevices : IDisposable
    {
        IList<MobileDevice> GetDevices( );
        IList<MobileConfigurationProfile> GetDeviceConfigurationProfiles( );
        IList<MobileLocationGroup> GetLocationGroups( );
        IList<MobileDeviceApplication> GetDeviceApplications( );
    }
}
