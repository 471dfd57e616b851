/*
 * Each device command takes the device's ID and returns a bool, while enrolment and the device
 * lookup do not; SetMobileDeviceActivity carries one action with the provider choice and connector
 * settings, and GetNotSupportedActions reports int codes for a provider and operating system.
 */
using System;
using talnerex.SPS.Contracts.AssetManager.DataContracts;

namespace Valnonex.MobileManagement.BizLogic
{
    /// <summary>
    /// The mobile device management service: remote commands on a device, enrolment of users and
    /// the device facts the clients show.
    /// </summary>
    public interface IMobileService
    {
        bool ClearPasscode(Guid mobileDeviceId);
        bool FullWipe(Guid mobileDeviceId);
        bool CorporateWipe(Guid mobileDeviceId);
        bool LockDevice(Guid mobileDeviceId);
        bool SendMessage(Guid mobileDeviceId, string messageText);
        bool RetrieveCurrentInfo(Guid mobileDeviceId);
        bool LocateDeviceOnMap(Guid mobileDeviceId);
        void RegisterEnrollmentUser(EnrollmentUserInfo info);
        MobileDeviceInfo GetMobileDeviceById(Guid mobileDeviceId);
        /// <summary>
        /// Two flags name the data provider in use; the connector configuration ID and password
        /// travel with the call.
        /// </summary>
        bool SetMobileDeviceActivity(Guid mobileDeviceId, MobileDeviceManagementAction activity, string messageText,
            bool airWatchDataProviderIsUsed, bool silverbackDataProviderIsUsed, Guid connectorConfigurationId, string connectorPassword);
        int[] GetNotSupportedActions(bool airWatchDataProviderIsUsed, bool silverbackDataProviderIsUsed, string mobileDeviceOsName);
    }
}
