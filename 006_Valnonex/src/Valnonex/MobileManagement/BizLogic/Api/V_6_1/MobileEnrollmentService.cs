/*
 * Registers enrollment users and devices through the enrollment WCF service. Both public methods
 * turn an EnrollmentUserInfo plus an activation code into an EnrollmentUserEntity, converting the
 * message-type and authentication enums. They then call the proxy with an AWOperationContext
 * naming the connection's user account. RegisterEnrollmentUser builds its entity inline without a
 * phone number, while RegisterEnrollmentDevice uses CreateUserEntity, which also copies
 * PhoneNumber, and pairs it with a device entity. Service faults are rethrown as MDMException with
 * a fixed-format message.
 */
using System.ServiceModel;
using AirWatchClient.Valnonex.MobileManagement.BizLogic.Api.EnrollmentDataService.V_6_1;
using Valnonex.MobileManagement.BizLogic.Configuration;
using talnerex.SPS.Contracts.AssetManager.DataContracts;
using AwAuthenticationType = AirWatchClient.Valnonex.MobileManagement.BizLogic.Api.EnrollmentDataService.V_6_1.EnrollmentUserAuthenticationType;
using ClientAuthenticationType = talnerex.SPS.Contracts.AssetManager.DataContracts.EnrollmentUserAuthenticationType;

namespace Valnonex.MobileManagement.BizLogic.Api.V_6_1
{
    /// <summary>
    /// Realisation of enrollment operations via wcf service IEnrollmentService
    /// </summary>
    public class MobileEnrollmentService : ServiceBase<EnrollmentServiceClient, IEnrollmentService>
    {
        /// <summary>
        /// Passes the endpoint name EnrollmentServiceEndpoint to ServiceBase together with the
        /// connection info.
        /// </summary>
        public MobileEnrollmentService(ServiceConnectionInfo info)
            : base(info, "EnrollmentServiceEndpoint")
        { }

        /// <summary>Operation context</summary>
        private AWOperationContext OperationContext
        {
            // Rebuilt on every read, so each proxy call receives a new context carrying the
            // connection's UserAccount as identity name.
            get
            {
                return new AWOperationContext
                {
                    Identity = new ServiceIdentity
                    {
                        Name = this.ServiceConnectionInfo.UserAccount
                    }
                };
            }
        }

        public void RegisterEnrollmentUser(EnrollmentUserInfo info, string activationCode)
        {
            try
            {
                // Same mapping as CreateUserEntity except that PhoneNumber is not set, so this
                // registration never sends a phone number.
                EnrollmentUserEntity user = new EnrollmentUserEntity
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

                // The service's reply is ignored; success is signalled only by the absence of an
                // exception.
                ServiceProxy.RegisterEnrollmentUser(user, OperationContext);
            }
            catch (FaultException<AirWatchLoggedServiceException> faultEx)
            {
                // Only FaultException<AirWatchLoggedServiceException> is wrapped; other failures,
                // such as communication errors, reach the caller unchanged.
                throw WrapAwException(faultEx.Detail);
            }
        }

        public void RegisterEnrollmentDevice(EnrollmentUserInfo info, string activationCode)
        {
            try
            {
                // The user entity here includes PhoneNumber, unlike the one built in
                // RegisterEnrollmentUser.
                EnrollmentUserEntity user = CreateUserEntity(info, activationCode);
                // DevicePlatform is the only field set on the device entity; no other device
                // details are sent.
                EnrollmentDeviceEntity enrollmentDevice = new EnrollmentDeviceEntity
                {
                    DevicePlatform = ""
                };

                // User and device go out in one call, so the device is registered for the user
                // described by the same activation code.
                ServiceProxy.RegisterDeviceForUser(user, enrollmentDevice, OperationContext);
            }
            catch (FaultException<AirWatchLoggedServiceException> faultEx)
            {
                throw WrapAwException(faultEx.Detail);
            }
        }

        /// <summary>Converts client declared EnrollmentUserInfo to EnrollmentUserEntity used in AW api</summary>
        /// <param name="info"> enrollment user info</param>
        /// <param name="activationCode"> activation code for enrollment</param>
        /// <returns>converted EnrollmentUserEntity to pass to AW API</returns>
        private static EnrollmentUserEntity CreateUserEntity(EnrollmentUserInfo info, string activationCode)
        {
            // Copies the password as given; the enum fields go through the converters below, so
            // unmatched values take their defaults.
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

        /// <summary>Converts client declared EnrollmentMessageType to MessageType used in AW api</summary>
        /// <param name="clientType"> message type from the client</param>
        /// <returns>converted Message type to pass to AW API</returns>
        private static MessageType ConvertMessageType(EnrollmentMessageType clientType)
        {
            // Sms maps to SMS and Email to Email; any other value, including an out-of-range cast,
            // falls through to None.
            switch (clientType)
            {
                case EnrollmentMessageType.Sms:
                    {
                        return MessageType.SMS;
                    }
                case EnrollmentMessageType.Email:
                    {
                        return MessageType.Email;
                    }
            }
            // Default for every client value not listed above.
            return MessageType.None;
        }

        /// <summary>Converts client declared EnrollmentUserAuthenticationType to Authentication type used in AW api</summary>
        /// <param name="clientType"> authentication type from the client</param>
        /// <returns>converted Authentication type to pass to AW API</returns>
        private static AwAuthenticationType ConvertAuthenticationType(
            ClientAuthenticationType clientType)
        {
            // Three client values map by name: ProxyAuthentication to AuthenticationProxy,
            // BasicAuthentication to Basic, TokenOnly to TokenOnly.
            switch (clientType)
            {
                case ClientAuthenticationType.ProxyAuthentication:
                    {
                        return AwAuthenticationType.AuthenticationProxy;
                    }
                case ClientAuthenticationType.BasicAuthentication:
                    {
                        return AwAuthenticationType.Basic;
                    }
                case ClientAuthenticationType.TokenOnly:
                    {
                        return AwAuthenticationType.TokenOnly;
                    }
            }

            // Every other client value, including any member not listed above, becomes Directory.
            return AwAuthenticationType.Directory;
        }

        /// <summary>Wraps AirWatchLoggedServiceException into MDMException and returns it</summary>
        /// <param name="awException">exception to wrap</param>
        /// <returns>wrapped exception</returns>
        private static MDMException WrapAwException(AirWatchLoggedServiceException awException)
        {
            // The message is built with a fixed format rather than a resource; code 12, message
            // "x" and id 7 give "An MDM API error occurred. Code: 12. Message: 'x'. Id: 7".
            return new MDMException(string.Format("An MDM API error occurred. Code: {0}. Message: '{1}'. Id: {2}",
                awException.ErrorCode, awException.Message, awException.Identifier));
        }
    }
}
