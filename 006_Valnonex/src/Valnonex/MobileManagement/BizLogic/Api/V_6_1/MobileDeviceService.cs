/*
 * Carries out device actions and device searches against the device WCF service. Each action
 * (clear passcode, lock, full wipe, corporate wipe as unenroll, send message) first rejects a
 * non-positive DeviceId. It then confirms the device exists through FindFirstDevice, builds a
 * DeviceEntity with GetDeviceEntity and calls the proxy, so each action costs two service calls: a
 * search, then the action itself. Every call carries a freshly built AWOperationContext naming the
 * connection's user account. Device actions turn FaultException<AirWatchLoggedServiceException>
 * into MDMException and let other exceptions through unchanged, while Search maps contracts both
 * ways with no fault handling.
 */
using System;
using System.ServiceModel;
using AirWatchClient.Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1;
using Valnonex.MobileManagement.BizLogic.Api.DataContracts;
using Valnonex.MobileManagement.BizLogic.Common;
using Valnonex.MobileManagement.BizLogic.Configuration;

namespace Valnonex.MobileManagement.BizLogic.Api.V_6_1
{
    /// <summary>
    /// Realisation of service IMobileDeviceService via wcf service  V_6_1.IDeviceService
    /// </summary>
    public class MobileDeviceService : ServiceBase<DeviceServiceClient, IDeviceService>, IMobileDeviceService
    {
        #region ctor

        /// <summary>Ctor</summary>
        public MobileDeviceService(ServiceConnectionInfo info)
            : base(info, "DeviceServiceEndpoint")
        { }

        #endregion


        #region Private Properties

        /// <summary>Operation context</summary>
        private AWOperationContext OperationContext
        {
            // Rebuilt on each read, so every proxy call gets its own context object whose identity
            // name is the connection's UserAccount.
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

        #endregion

        #region ServiceBase<TServiceProxy, TWcfService>

        /// <summary>
        /// Factory override for the generic base: wraps the given binding and endpoint address in a
        /// DeviceServiceClient, the type given as TServiceProxy.
        /// </summary>
        protected override DeviceServiceClient CreateServiceProxy(System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress)
        {
            return new DeviceServiceClient(binding, remoteAddress);
        }
        #endregion


        #region IMobileDeviceService Members

        /// <summary>Clears passcode</summary>
        /// <param name="mdmOperationInfo">MDM operations info</param>
        /// <returns><c>true</c> if passcode clearead</returns>
        public bool ClearPasscode(MobileDeviceOperationInfo mdmOperationInfo)
        {
            try
            {
                // Zero or negative ids are rejected before any network call; the
                // ArgumentNullException thrown here is not a FaultException, so the catch below
                // lets it through unwrapped.
                if (!(mdmOperationInfo.DeviceId > 0))
                {
                    throw new ArgumentNullException("deviceId");
                }

                // Existence check only, and the result is discarded: an unknown id makes
                // FindFirstDevice throw InvalidOperationException before the passcode request is
                // sent.
                FindFirstDevice(mdmOperationInfo.DeviceId);

                // The returned bool comes straight from the service; this method adds no meaning
                // of its own to false.
                return ServiceProxy.ClearPasscode(GetDeviceEntity(mdmOperationInfo), OperationContext);
            }
            catch (FaultException<AirWatchLoggedServiceException> faultEx)
            {
                // WrapAwException only builds the MDMException and the throw happens here, so
                // callers see MDMException instead of the WCF fault.
                throw WrapAwException(faultEx.Detail);
            }
        }

        /// <summary>Locks device</summary>
        /// <param name="mdmOperationInfo">MDM operations info</param>
        /// <returns><c>true</c> if device locked</returns>
        public bool LockDevice(MobileDeviceOperationInfo mdmOperationInfo)
        {
            try
            {
                if (!(mdmOperationInfo.DeviceId > 0))
                {
                    throw new ArgumentNullException("deviceId");
                }

                // As in ClearPasscode, the search only guards against an unregistered device
                // before the lock request goes out.
                FindFirstDevice(mdmOperationInfo.DeviceId);

                return ServiceProxy.LockDevice(GetDeviceEntity(mdmOperationInfo), OperationContext);
            }
            catch (FaultException<AirWatchLoggedServiceException> faultEx)
            {
                throw WrapAwException(faultEx.Detail);
            }
        }

        /// <summary>Performs full wipe</summary>
        /// <param name="mdmOperationInfo">MDM operations info</param>
        /// <returns><c>true</c> if device wiped</returns>
        public bool FullWipe(MobileDeviceOperationInfo mdmOperationInfo)
        {
            try
            {
                if (!(mdmOperationInfo.DeviceId > 0))
                {
                    throw new ArgumentNullException("deviceId");
                }

                FindFirstDevice(mdmOperationInfo.DeviceId);

                // A full wipe maps to the service's DeviceWipe operation.
                return ServiceProxy.DeviceWipe(GetDeviceEntity(mdmOperationInfo), OperationContext);
            }
            catch (FaultException<AirWatchLoggedServiceException> faultEx)
            {
                throw WrapAwException(faultEx.Detail);
            }
        }

        /// <summary>Performs corporate wipe</summary>
        /// <param name="mdmOperationInfo">MDM operations info</param>
        /// <returns><c>true</c> if device unenrolled</returns>
        public bool CorporateWipe(MobileDeviceOperationInfo mdmOperationInfo)
        {
            try
            {
                if (!(mdmOperationInfo.DeviceId > 0))
                {
                    throw new ArgumentNullException("deviceId");
                }

                FindFirstDevice(mdmOperationInfo.DeviceId);

                // A corporate wipe maps to the service's UnenrollDevice operation rather than a
                // wipe call.
                return ServiceProxy.UnenrollDevice(GetDeviceEntity(mdmOperationInfo), OperationContext);
            }
            catch (FaultException<AirWatchLoggedServiceException> faultEx)
            {
                throw WrapAwException(faultEx.Detail);
            }
        }

        /// <summary>Send message to the device</summary>
        /// <param name="mdmOperationInfo">MDM operations info</param>
        /// <param name="messageText">text of the message</param>
        /// <returns>true if message was sent.</returns>
        public bool SendMessage(MobileDeviceOperationInfo mdmOperationInfo, string messageText)
        {
            try
            {
                if (!(mdmOperationInfo.DeviceId > 0))
                {
                    throw new ArgumentNullException("deviceId");
                }

                // Here the search result is kept, because the phone number comes from the
                // service's record of the device and not from the operation info.
                DeviceSearchResult device = FindFirstDevice(mdmOperationInfo.DeviceId);
                // A null or empty number stops the send with InvalidOperationException, whose text
                // is the NoPhone.Error type string formatted with the device's friendly name. No
                // message request is made in that case.
                if (string.IsNullOrEmpty(device.PhoneNumber))
                {
                    throw new InvalidOperationException(string.Format(_res.GetTypeString("NoPhone.Error"), device.FriendlyName));
                }

                // The entity from GetDeviceEntity has no phone number or message body, so both are
                // filled in before the send.
                DeviceEntity entity = GetDeviceEntity(mdmOperationInfo);
                entity.PhoneNumber = device.PhoneNumber;
                entity.MessageBody = messageText;
                return ServiceProxy.SendMessage(entity, OperationContext);
            }
            catch (FaultException<AirWatchLoggedServiceException> faultEx)
            {
                throw WrapAwException(faultEx.Detail);
            }
        }

        /// <summary>Finds device by giving criteria.
        /// </summary>
        /// <param name="criteria">device search criteria</param>
        /// <returns>devices were found according to criteria</returns>
        public MobileDevice[] Search(MobileDeviceSearchCriteria criteria)
        {
            // There is no try/catch in this method, so a service fault reaches the caller as
            // FaultException rather than MDMException.
            var serviceCriteria = ConvertSearchCriteriaContracts(criteria);

            var searchResults = ServiceProxy.Search(serviceCriteria, OperationContext);
            // Results are mapped one to one in the order the service returns them; an empty
            // service result gives an empty array.
            var result = new MobileDevice[searchResults.Length];
            for (int i = 0; i < searchResults.Length; i++)
            {
                result[i] = new MobileDevice();
                ConvertDeviceSearchResultContracts(searchResults[i], result[i]);
            }
            return result;
        }

        /// <summary>Wraps MdmOperationInfo contract to web service DeviceEntity and adds user information.</summary>
        /// <param name="mdmOperationInfo">configuration information</param>
        /// <returns>requested device entity</returns>
        private static DeviceEntity GetDeviceEntity(MobileDeviceOperationInfo mdmOperationInfo)
        {
            // Only id, device type and activation code are copied, with both keys wrapped in
            // EntityKey values.
            return new DeviceEntity
            {
                Id = new EntityKey { Value = mdmOperationInfo.DeviceId },
                DeviceType = new EntityKey { Value = mdmOperationInfo.DeviceType },
                ActivationCode = mdmOperationInfo.ActivationCode
            };
        }

        /// <summary>Converts search critertia client contract to service key contract</summary>
        /// <param name="criteria">criteria to convert</param>
        /// <returns>converted criteria</returns>
        private static DeviceSearchCriteria ConvertSearchCriteriaContracts(MobileDeviceSearchCriteria criteria)
        {
            var serviceCriteria = new DeviceSearchCriteria();
            // An id of zero or less leaves Id unset, so the search is not narrowed by id. For
            // example, Id 0 with Name "Pad" searches by name only.
            if (criteria.Id > 0)
            {
                serviceCriteria.Id = new EntityKey { Value = criteria.Id };
            }
            // ExactMatch is always copied, whatever other criteria are set.
            serviceCriteria.ExactMatch = criteria.ExactMatch;
            if (!string.IsNullOrEmpty(criteria.Name))
            {
                serviceCriteria.FriendlyName = criteria.Name;
            }
            if (!string.IsNullOrEmpty(criteria.SerialNumber))
            {
                serviceCriteria.SerialNumber = criteria.SerialNumber;
            }
            // DeviceUID is copied whenever it is non-null, so, unlike Name and SerialNumber, an
            // empty string is passed through.
            if (criteria.DeviceUID != null)
            {
                serviceCriteria.DeviceUID = criteria.DeviceUID;
            }
            return serviceCriteria;
        }

        /// <summary>Converts DeviceSearchResult contract to client contract</summary>
        /// <param name="device">device to convert</param>
        /// <param name="mobileDevice">client contract to fill</param>
        private static void ConvertDeviceSearchResultContracts(DeviceSearchResult device, MobileDevice mobileDevice)
        {
            // Id and LocationReference are read without checks, so each search result must carry
            // both.
            mobileDevice.Id = device.Id.Value;
            mobileDevice.Name = device.FriendlyName;
            mobileDevice.AssetNumber = device.AssetNumber;
            mobileDevice.SerialNumber = device.SerialNumber;
            mobileDevice.CategoryName = device.DeviceCategory;
            mobileDevice.IsComprised = device.IsCompromised;
            mobileDevice.LocationName = device.LocationReference.Name;
            mobileDevice.PhoneNumber = device.PhoneNumber;
        }

        /// <summary>Looks for device via service</summary>
        /// <param name="deviceID">id of the device</param>
        /// <returns>first device found</returns>
        private DeviceSearchResult FindFirstDevice(int deviceID)
        {
            // Searches by id alone, with a fresh operation context.
            var searchResults = ServiceProxy.Search(new DeviceSearchCriteria { Id = new EntityKey {Value = deviceID }},
                OperationContext);
            // No match means the service does not know the device; the message comes from the
            // DeviceNotRegistered assembly resource.
            if (searchResults.Length == 0)
            {
                throw new InvalidOperationException(ResourceHelper.GetAssemblyString("DeviceNotRegistered"));
            }
            // When the service returns several matches, only the first is used; results [A, B]
            // return A.
            return searchResults[0];
        }

        /// <summary>Wraps AirWatchLoggedServiceException into MDMException and returns it</summary>
        /// <param name="awException">exception to wrap</param>
        /// <returns>wrapped exception</returns>
        private static MDMException WrapAwException(AirWatchLoggedServiceException awException)
        {
            // The error code, message and identifier are handed to the AwExceptionWrapMessage
            // resource lookup. Only the resulting string reaches MDMException, so the fault object
            // itself is not attached.
            return new MDMException(ResourceHelper.GetAssemblyString("AwExceptionWrapMessage", awException.ErrorCode,
                awException.Message, awException.Identifier));
        }

        #endregion

    }
}
