using System;
using Valnonex.MobileManagement.BizLogic.Api.DataContracts;
using talnerex.SPS.Contracts.AssetManager.DataContracts;

namespace Valnonex.MobileManagement.BizLogic.Api.V_6_1
{
    /// <summary>
    /// Realisation of IMobileManagmentOperations via the MDM wcf services
    /// </summary>
    public class MobileManagmentOperations : MobileManagementGatewayBase, IMobileManagmentOperations, IDisposable
    {
        #region ctor
        
        /// <summary>Ctor</summary>
        public MobileManagmentOperations(ServiceConnectionInfo info)
            : base(info)
        {
            // Uses an ordinal, case-sensitive comparison; only an exact match with the unit-test
            // host turns operations off.
            MDMOperationsDisabled = string.Compare(info.Host,
                        Configuration.EnvironmentConfiguration.MDMUnitTestsHost) == 0;
        }

        #endregion

        #region IMobileManagmentOperations Members

        /// <summary>Clears device passcode</summary>
        /// <param name="mdmOperationInfo">MDM operations info</param>
        /// <returns><c>true</c> if operation succeeded</returns>
        public bool ClearPasscode(MobileDeviceOperationInfo mdmOperationInfo)
        {
            
            // When disabled, the operation reports success without contacting the service.
            if (MDMOperationsDisabled) return true;

            bool result = false;
            // A new service client is created and disposed for each call, so no channel is shared
            // between operations.
            using (MobileDeviceService deviceService = new MobileDeviceService(ServiceConnectionInfo))
            {
                result = deviceService.ClearPasscode(mdmOperationInfo);
            }
            return result;
        }

        /// <summary>Locks device</summary>
        /// <param name="mdmOperationInfo">MDM operations info</param>
        /// <returns><c>true</c> if operation succeeded</returns>
        public bool LockDevice(MobileDeviceOperationInfo mdmOperationInfo)
        {
            if (MDMOperationsDisabled) return true;

            bool result = false;
            using (MobileDeviceService deviceService = new MobileDeviceService(ServiceConnectionInfo))
            {
                result = deviceService.LockDevice(mdmOperationInfo);
            }
            return result;
        }
        
        /// <summary>Full wipe of the device</summary>
        /// <param name="mdmOperationInfo">MDM operations info</param>
        /// <returns><c>true</c> if operation succeeded</returns>
        public bool FullWipe(MobileDeviceOperationInfo mdmOperationInfo)
        {
            if (MDMOperationsDisabled) return true;

            bool result = false;
            using (MobileDeviceService deviceService = new MobileDeviceService(ServiceConnectionInfo))
            {
                result = deviceService.FullWipe(mdmOperationInfo);
            }
            return result;
        }
        
        /// <summary>Corporate wipe of the device</summary>
        /// <param name="mdmOperationInfo">MDM operations info</param>
        /// <returns><c>true</c> if operation succeeded</returns>
        public bool CorporateWipe(MobileDeviceOperationInfo mdmOperationInfo)
        {
            if (MDMOperationsDisabled) return true;

            bool result = false;
            using (MobileDeviceService deviceService = new MobileDeviceService(ServiceConnectionInfo))
            {
                result = deviceService.CorporateWipe(mdmOperationInfo);
            }
            return result;
        }

        /// <summary>Sends a message the device</summary>
        /// <param name="mdmOperationInfo">MDM operation info</param>
        /// <param name="messageText">text to send</param>
        /// <returns><c>true</c> if operation succeeded</returns>
        public bool SendMessage(MobileDeviceOperationInfo mdmOperationInfo, string messageText)
        {
            if (MDMOperationsDisabled) return true;

            bool result = false;
            using (MobileDeviceService deviceService = new MobileDeviceService(ServiceConnectionInfo))
            {
                result = deviceService.SendMessage(mdmOperationInfo, messageText);
            }
            return result;
        }

        #region Enrollment Service interface related

        public void RegisterEnrollmentDevice(EnrollmentUserInfo info, string activationCode)
        {
            // Disabled mode skips registration without any signal to the caller.
            if (MDMOperationsDisabled) return;
            using (MobileEnrollmentService enrollmentService = new MobileEnrollmentService(ServiceConnectionInfo))
            {
                enrollmentService.RegisterEnrollmentDevice(info, activationCode);
            }
        }

        #endregion Enrollment Service interface impl.

        #endregion

        #region public properties

        /// <summary>True is MDM operations disabled.
        /// In some cases (during the unit testing) when <c>Configuration.EnvironmentConfiguration.MDMUnitTestsHost</c>
        /// is set as value for connection Host, MDM operations like sending messages, locking devices etc.
        /// are disabled.
        /// </summary>
        private bool MDMOperationsDisabled { get; set; }

        #endregion
    }
}
