/*
 * Declares the device commands of a mobile management service: five commands take a
 * MobileDeviceOperationInfo and return a bool, SendMessage also takes text, and Search returns
 * matching devices. Being IDisposable, the service should be disposed after use.
 */
using System;
using Valnonex.MobileManagement.BizLogic.Api.DataContracts;

namespace Valnonex.MobileManagement.BizLogic.Api
{
    /// <summary>
    /// The device commands of an AirWatch location, whatever its version.
    /// </summary>
    public interface IMobileDeviceService : IDisposable
    {
        bool ClearPasscode(MobileDeviceOperationInfo mdmOperationInfo);
        bool LockDevice(MobileDeviceOperationInfo mdmOperationInfo);
        bool FullWipe(MobileDeviceOperationInfo mdmOperationInfo);
        bool CorporateWipe(MobileDeviceOperationInfo mdmOperationInfo);
        bool SendMessage(MobileDeviceOperationInfo mdmOperationInfo, string messageText);
        MobileDevice[] Search(MobileDeviceSearchCriteria criteria);
    }
}
