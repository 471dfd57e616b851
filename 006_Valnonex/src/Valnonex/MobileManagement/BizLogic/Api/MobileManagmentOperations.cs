using Valnonex.MobileManagement.BizLogic.Api.DataContracts;
using Valnonex.MobileManagement.BizLogic.Configuration;
using System;

namespace Valnonex.MobileManagement.BizLogic.Api
{
	/// <summary>
	/// A service which provides the unified API for the AirWatch operations.
	/// </summary>
	public class MobileManagmentOperations : MobileManagementGatewayBase, IMobileManagmentOperations, IDisposable
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="MobileManagmentOperations"/> class.
		/// </summary>
		/// <param name="info">The service information.</param>
		public MobileManagmentOperations(ServiceConnectionInfo info) : base(info)
		{
			// Operations are off only when the host equals the unit-test host exactly, using an
			// ordinal, case-sensitive comparison.
			MDMOperationsDisabled = string.Compare(info.Host, EnvironmentConfiguration.MDMUnitTestsHost) == 0;
		}

		/// <summary>
		/// Disable MDM operations for unit testing
		/// </summary>
		private bool MDMOperationsDisabled { get; set; }

		/// <summary>
		/// Clears the passcode for the specified device id.
		/// </summary>
		/// <param name="mdmOperationInfo">The MDM operationInfo</param>
		/// <returns><c>true</c> if success; otherwise, <c>false</c>.</returns>
		public bool ClearPasscode(MobileDeviceOperationInfo mdmOperationInfo)
		{
			// With operations off, every device call reports success without contacting the
			// service.
			if (MDMOperationsDisabled) return true;

			var result = false;
			// A new service and proxy are created per call and disposed right after, so no
			// connection outlives the operation.
			using (var device = new MobileDeviceService(ServiceConnectionInfo))
			{
				result = device.ClearPasscode(mdmOperationInfo);
			}
			return result;
		}

		/// <summary>
		/// Locks the specified device.
		/// </summary>
		/// <param name="mdmOperationInfo">The MDM operationInfo</param>
		/// <returns><c>true</c> if success; otherwise, <c>false</c>.</returns>
		public bool LockDevice(MobileDeviceOperationInfo mdmOperationInfo)
		{
			if (MDMOperationsDisabled) return true;

			var result = false;
			using (var device = new MobileDeviceService(ServiceConnectionInfo))
			{
				result = device.LockDevice(mdmOperationInfo);
			}
			return result;
		}

		/// <summary>
		/// Performs the full wipe for the specified device.
		/// </summary>
		/// <param name="mdmOperationInfo">The MDM operationInfo</param>
		/// <returns><c>true</c> if success; otherwise, <c>false</c>.</returns>
		public bool FullWipe(MobileDeviceOperationInfo mdmOperationInfo)
		{
			if (MDMOperationsDisabled) return true;

			var result = false;
			using (var device = new MobileDeviceService(ServiceConnectionInfo))
			{
				result = device.FullWipe(mdmOperationInfo);
			}
			return result;
		}

		/// <summary>
		/// Performs the corporate wipe for the specified device.
		/// </summary>
		/// <param name="mdmOperationInfo">The MDM operationInfo</param>
		/// <returns><c>true</c> if success; otherwise, <c>false</c>.</returns>
		public bool CorporateWipe(MobileDeviceOperationInfo mdmOperationInfo)
		{
			if (MDMOperationsDisabled) return true;

			var result = false;
			using (var device = new MobileDeviceService(ServiceConnectionInfo))
			{
				result = device.CorporateWipe(mdmOperationInfo);
			}
			return result;
		}

		/// <summary>
		/// Sends a message to the specified device.
		/// </summary>
		/// <param name="mdmOperationInfo">The MDM operationInfo</param>
		/// <param name="messageText">The message text.</param>
		/// <returns><c>true</c> if success; otherwise, <c>false</c>.</returns>
		public bool SendMessage(MobileDeviceOperationInfo mdmOperationInfo, string messageText)
		{
			if (MDMOperationsDisabled) return true;

			var result = false;
			using (var device = new MobileDeviceService(ServiceConnectionInfo))
			{
				result = device.SendMessage(mdmOperationInfo, messageText);
			}
			return result;
		}

		/// <summary>
		/// Registers the enrollment device.
		/// </summary>
		/// <param name="info">The info.</param>
		/// <param name="activationCode">The activation code.</param>
		public void RegisterEnrollmentDevice(talnerex.SPS.Contracts.AssetManager.DataContracts.EnrollmentUserInfo info, string activationCode)
		{
			// With operations off, enrolment is skipped silently and the caller cannot tell it was
			// not performed.
			if (MDMOperationsDisabled) return;

			using (var device = new MobileEnrollmentService(ServiceConnectionInfo))
			{
				device.RegisterEnrollmentDevice(info, activationCode);
			}
		}
	}
}
