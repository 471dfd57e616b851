/*
 * Declares disposable device commands that each take a MobileDeviceOperationInfo and return a
 * bool, plus an enrollment registration that returns nothing.
 */
using System;
using Valnonex.MobileManagement.BizLogic.Api.DataContracts;
using talnerex.SPS.Contracts.AssetManager.DataContracts;


namespace Valnonex.MobileManagement.BizLogic.Api
{
    public interface IMobileManagmentOperations : IDisposable
    {
        bool ClearPasscode(MobileDeviceOperationInfo info);
        bool CorporateWipe(MobileDeviceOperationInfo info);
        bool FullWipe(MobileDeviceOperationInfo info);
        bool LockDevice(MobileDeviceOperationInfo info);
        /// <summary>
        /// Only this command takes extra text beyond the operation info.
        /// </summary>
        bool SendMessage(MobileDeviceOperationInfo info, string message);

        void RegisterEnrollmentDevice(EnrollmentUserInfo info, string activationCode);
    }
}
