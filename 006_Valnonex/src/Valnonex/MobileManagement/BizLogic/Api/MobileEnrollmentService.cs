/*
 * Translates enrollment requests into the service's entity types and sends them through the
 * enrollment proxy, turning service faults into MDMException. Both public methods map the caller's
 * EnrollmentUserInfo field by field and convert its message and authentication enums with the two
 * switch helpers. RegisterEnrollmentUser only creates the user, while RegisterEnrollmentDevice
 * sends a user plus a newly generated device in one call. Each call builds a fresh operation
 * context from ServiceConnectionInfo.UserAccount, so the identity follows whatever connection info
 * the instance was created with.
 */
using AirWatchClient.Valnonex.MobileManagement.BizLogic.Api.EnrollmentDataService;
using System;
using System.ServiceModel;
using talnerex.SPS.Contracts.AssetManager.DataContracts;
using AwAuthenticationType = AirWatchClient.Valnonex.MobileManagement.BizLogic.Api.EnrollmentDataService.EnrollmentUserAuthenticationType;
using EnrollmentUserAuthenticationType = talnerex.SPS.Contracts.AssetManager.DataContracts.EnrollmentUserAuthenticationType;

namespace Valnonex.MobileManagement.BizLogic.Api
{
	/// <summary>
	/// The Enrollment/Registration service.
	/// </summary>
	public class MobileEnrollmentService : ServiceBase<EnrollmentServiceClient, IEnrollmentService>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="MobileEnrollmentService"/> class.
		/// </summary>
		/// <param name="info">The service information.</param>
		public MobileEnrollmentService(ServiceConnectionInfo info) : base(info, "EnrollmentServiceEndpoint")
		{
		}

		/// <summary>
		/// Returns the operation context.
		/// </summary>
		/// <value>The operation context.</value>
		private AWOperationContext OperationContext => new AWOperationContext
		{
			Identity = new ServiceIdentity { Name = ServiceConnectionInfo.UserAccount }
		};

		/// <summary>
		/// Registers the specified regular user.
		/// </summary>
		/// <param name="info">The user info to be enrolled for passcode logon.</param>
		/// <param name="activationCode">The passcode.</param>
		public void RegisterEnrollmentUser(EnrollmentUserInfo info, string activationCode)
		{
			try
			{
				// Built inline rather than through CreateUserEntity, so this user entity carries
				// no PhoneNumber even when info has one.
				var user = new EnrollmentUserEntity
				{
					ActivationCode = activationCode,
					Authentication = ConvertAuthenticationType(info.Authentication),
					EmailAddress = info.EmailAddress,
					FirstName = info.FirstName,
					LastName = info.LastName,
					MessageType = ConvertMessageType(info.MessageType),
					Username = info.Username,
					UserPassword = info.Password
				};
				ServiceProxy.RegisterEnrollmentUser(user, OperationContext);
			}
			catch (FaultException<AirWatchLoggedServiceException> awException)
			{
				// Only faults carrying AirWatchLoggedServiceException detail are translated; any
				// other exception from the proxy reaches the caller unchanged.
				throw WrapAwException(awException.Detail);
			}
		}

		/// <summary>
		/// Registers the enrollment device.
		/// </summary>
		/// <param name="info">The user info.</param>
		/// <param name="activationCode">The activation code.</param>
		public void RegisterEnrollmentDevice(EnrollmentUserInfo info, string activationCode)
		{
			try
			{
				var user = CreateUserEntity(info, activationCode);

				// The Udid is a random GUID made per call, so registering twice for the same user
				// sends two different device identifiers.
				var device = new EnrollmentDeviceEntity
				{
					Udid = Guid.NewGuid().ToString()
				};
				ServiceProxy.RegisterDeviceForUser(user, device, OperationContext);
			}
			catch (FaultException<AirWatchLoggedServiceException> awException)
			{
				throw WrapAwException(awException.Detail);
			}
		}

		/// <summary>
		/// Same mapping as RegisterEnrollmentUser plus PhoneNumber, which a device registration can
		/// use.
		/// </summary>
		private static EnrollmentUserEntity CreateUserEntity(EnrollmentUserInfo info, string activationCode)
		{
			return new EnrollmentUserEntity
			{
				ActivationCode = activationCode,
				Authentication = ConvertAuthenticationType(info.Authentication),
				EmailAddress = info.EmailAddress,
				FirstName = info.FirstName,
				LastName = info.LastName,
				MessageType = ConvertMessageType(info.MessageType),
				Username = info.Username,
				UserPassword = info.Password,
				PhoneNumber = info.PhoneNumber
			};
		}

		private static MessageType ConvertMessageType(EnrollmentMessageType m42Type)
		{
			switch (m42Type)
			{
				case EnrollmentMessageType.SMS:
					return MessageType.SMS;
				case EnrollmentMessageType.EMail:
					return MessageType.Email;
			}

			// Any value other than SMS or EMail, including an unset enum, becomes MessageType.None
			// rather than throwing.
			return MessageType.None;
		}

		private static AwAuthenticationType ConvertAuthenticationType(EnrollmentUserAuthenticationType m42Type)
		{
			switch (m42Type)
			{
				case EnrollmentUserAuthenticationType.AD:
					return AwAuthenticationType.Directory;
				case EnrollmentUserAuthenticationType.PasscodeAndInternalLogon:
					return AwAuthenticationType.AuthenticationProxy;
				case EnrollmentUserAuthenticationType.Plain:
					return AwAuthenticationType.Basic;
				case EnrollmentUserAuthenticationType.Passcode:
					return AwAuthenticationType.TokenOnly;
			}

			// Unlisted authentication types fall back to Directory, the same result as AD, so a
			// new enum member silently maps to directory logon.
			return AwAuthenticationType.Directory;
		}

		private static MDMException WrapAwException(AirWatchLoggedServiceException awException)
		{
			// The message is built inline from the fault's code, text and identifier instead of
			// from a resource string.
			return new MDMException($"An MDM API error occurred. Code: {awException.ErrorCode}. Message: '{awException.Message}'. Id: {awException.Identifier}");
		}
	}
}
