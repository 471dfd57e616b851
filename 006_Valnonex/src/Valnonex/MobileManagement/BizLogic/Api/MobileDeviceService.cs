using AirWatchClient.Valnonex.MobileManagement.BizLogic.Api.DeviceService;
using Valnonex.MobileManagement.BizLogic.Api.DataContracts;
using Valnonex.MobileManagement.BizLogic.Common;
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Valnonex.MobileManagement.BizLogic.Api
{
	/// <summary>
	/// The service provides the device operations (lock device, wipe device and set pin code) for mobile devices.
	/// </summary>
	public class MobileDeviceService : ServiceBase<DeviceServiceClient, IDeviceService>, IMobileDeviceService
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="MobileDeviceService"/> class.
		/// </summary>
		/// <param name="info">The service connection information.</param>
		public MobileDeviceService(ServiceConnectionInfo info) : base(info, "DeviceServiceEndpoint")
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
		/// WCF calls this factory to build the typed client for the binding and endpoint chosen
		/// under "DeviceServiceEndpoint"; the base class owns and disposes the proxy it returns.
		/// </summary>
		protected override DeviceServiceClient CreateServiceProxy(Binding binding, EndpointAddress remoteAddress)
		{
			return new DeviceServiceClient(binding, remoteAddress);
		}

		/// <summary>
		/// Clears the device passcode.
		/// </summary>
		/// <param name="mdmOperationInfo">The MDM operation info.</param>
		/// <returns><c>true</c> if success; otherwise, <c>false</c>.</returns>
		public bool ClearPasscode(MobileDeviceOperationInfo mdmOperationInfo)
		{
			try
			{
				// A zero or negative id is rejected before any remote call, so no search or
				// command is sent for a device that cannot exist.
				if (mdmOperationInfo.DeviceId <= 0)
					throw new ArgumentNullException("deviceId");

				// The lookup is done only for its side effect: it throws when the service knows no
				// device with this id, so the command below is only issued for a registered
				// device.
				FindFirstDevice(mdmOperationInfo.DeviceId);
				return ServiceProxy.ClearPasscode(GetDeviceEntity(mdmOperationInfo), OperationContext);
			}
			catch (FaultException<AirWatchLoggedServiceException> awException)
			{
				// Service faults are rethrown as MDMException carrying the error code, message and
				// identifier; other exceptions, including the argument check above, pass through
				// unwrapped.
				throw WrapAwException(awException.Detail);
			}
		}

		/// <summary>
		/// Locks the device.
		/// </summary>
		/// <param name="mdmOperationInfo">The MDM operation info.</param>
		/// <returns><c>true</c> if success; otherwise, <c>false</c>.</returns>
		public bool LockDevice(MobileDeviceOperationInfo mdmOperationInfo)
		{
			try
			{
				if (mdmOperationInfo.DeviceId <= 0)
					throw new ArgumentNullException("deviceId");

				// Same registration check as for clearing the passcode; the found device is not
				// used further.
				FindFirstDevice(mdmOperationInfo.DeviceId);
				return ServiceProxy.LockDevice(GetDeviceEntity(mdmOperationInfo), OperationContext);
			}
			catch (FaultException<AirWatchLoggedServiceException> awException)
			{
				throw WrapAwException(awException.Detail);
			}
		}

		/// <summary>
		/// Performs full wipe for the device.
		/// </summary>
		/// <param name="mdmOperationInfo">The MDM operation info.</param>
		/// <returns><c>true</c> if success; otherwise, <c>false</c>.</returns>
		public bool FullWipe(MobileDeviceOperationInfo mdmOperationInfo)
		{
			try
			{
				if (mdmOperationInfo.DeviceId <= 0)
					throw new ArgumentNullException("deviceId");

				// A full wipe is only sent after the id is confirmed to belong to a registered
				// device.
				FindFirstDevice(mdmOperationInfo.DeviceId);
				return ServiceProxy.DeviceWipe(GetDeviceEntity(mdmOperationInfo), OperationContext);
			}
			catch (FaultException<AirWatchLoggedServiceException> awException)
			{
				throw WrapAwException(awException.Detail);
			}
		}

		/// <summary>
		/// Performs corporate wipe, unregistration for the device.
		/// </summary>
		/// <param name="mdmOperationInfo">The MDM operation info.</param>
		/// <returns><c>true</c> if success; otherwise, <c>false</c>.</returns>
		public bool CorporateWipe(MobileDeviceOperationInfo mdmOperationInfo)
		{
			try
			{
				if (mdmOperationInfo.DeviceId <= 0)
					throw new ArgumentNullException("deviceId");

				// A corporate wipe here is the unenroll call; it is only sent after the id is
				// confirmed to belong to a registered device.
				FindFirstDevice(mdmOperationInfo.DeviceId);
				return ServiceProxy.UnenrollDevice(GetDeviceEntity(mdmOperationInfo), OperationContext);
			}
			catch (FaultException<AirWatchLoggedServiceException> awException)
			{
				throw WrapAwException(awException.Detail);
			}
		}

		/// <summary>
		/// Sends the message to the device.
		/// </summary>
		/// <param name="mdmOperationInfo">The MDM operation info.</param>
		/// <param name="messageText">The message text.</param>
		/// <returns><c>true</c> if success; otherwise, <c>false</c>.</returns>
		public bool SendMessage(MobileDeviceOperationInfo mdmOperationInfo, string messageText)
		{
			try
			{
				if (mdmOperationInfo.DeviceId <= 0)
					throw new ArgumentNullException("deviceId");

				// The found device is kept here because the message goes to the phone number the
				// service holds, not to anything in the operation info.
				var foundDevice = FindFirstDevice(mdmOperationInfo.DeviceId);

				// A device with no phone number cannot receive a message; the error names the
				// device by its friendly name.
				if (string.IsNullOrEmpty(foundDevice.PhoneNumber))
					throw new InvalidOperationException(string.Format(_res.GetTypeString("NoPhone.Error"), foundDevice.FriendlyName));

				var entity = GetDeviceEntity(mdmOperationInfo);
				// Phone number and body are set after the entity is built, because the shared
				// entity builder fills only id, type and activation code.
				entity.PhoneNumber = foundDevice.PhoneNumber;
				entity.MessageBody = messageText;
				return ServiceProxy.SendMessage(entity, OperationContext);
			}
			catch (FaultException<AirWatchLoggedServiceException> awException)
			{
				throw WrapAwException(awException.Detail);
			}
		}

		/// <summary>
		/// Searches for the device based on multiple criteria
		/// </summary>
		/// <param name="criteria"><see cref="MobileDeviceSearchCriteria"/> Criteria to use for the search</param>
		/// <returns>Device matching the provided criteria</returns>
		public MobileDevice[] Search(MobileDeviceSearchCriteria criteria)
		{
			// Unlike the device commands, search has no try block, so service faults reach the
			// caller unwrapped.
			var expectedCriteria = ConvertSearchCriteriaContracts(criteria);
			var results = ServiceProxy.Search(expectedCriteria, OperationContext);
			// The result array has the same length and order as the service reply; an empty reply
			// gives an empty array.
			var searchResultList = new MobileDevice[results.Length];
			for (var i = 0; i < results.Length; i++)
			{
				searchResultList[i] = new MobileDevice();
				ConvertDeviceSearchResultContracts(results[i], searchResultList[i]);
			}
			return searchResultList;
		}

		/// <summary>
		/// Only id, device type and activation code travel with a command; the caller's info is the
		/// sole source of all three.
		/// </summary>
		private static DeviceEntity GetDeviceEntity(MobileDeviceOperationInfo mdmOperationInfo)
		{
			return new DeviceEntity
			{
				Id = new EntityKey { Value = mdmOperationInfo.DeviceId },
				DeviceType = new EntityKey { Value = mdmOperationInfo.DeviceType },
				ActivationCode = mdmOperationInfo.ActivationCode,
			};
		}

		private static DeviceSearchCriteria ConvertSearchCriteriaContracts(MobileDeviceSearchCriteria criteria)
		{
			var expectedCriteria = new DeviceSearchCriteria();
			// Criteria left at their defaults (id of zero or less, empty name or serial number,
			// null UID) are left unset so they do not narrow the search.
			if (criteria.Id > 0)
			{
				expectedCriteria.Id = new EntityKey { Value = criteria.Id };
			}
			// ExactMatch is always copied, whether or not any other criterion is set.
			expectedCriteria.ExactMatch = criteria.ExactMatch;
			if (!string.IsNullOrEmpty(criteria.Name))
			{
				expectedCriteria.FriendlyName = criteria.Name;
			}
			if (!string.IsNullOrEmpty(criteria.SerialNumber))
			{
				expectedCriteria.SerialNumber = criteria.SerialNumber;
			}

			if (criteria.DeviceUID != null)
			{
				expectedCriteria.DeviceUID = criteria.DeviceUID;
			}

			return expectedCriteria;
		}

		private static void ConvertDeviceSearchResultContracts(DeviceSearchResult device, MobileDevice mobileDevice)
		{
			mobileDevice.Id = device.Id.Value;
			mobileDevice.Name = device.FriendlyName;
			mobileDevice.AssetNumber = device.AssetNumber;
			mobileDevice.SerialNumber = device.SerialNumber;
			mobileDevice.CategoryName = device.DeviceCategory;
			mobileDevice.IsComprised = device.IsCompromised;
			// The location reference is dereferenced without a check, so a result without one
			// throws here.
			mobileDevice.LocationName = device.LocationReference.Name;
			mobileDevice.PhoneNumber = device.PhoneNumber;
		}

		private DeviceSearchResult FindFirstDevice(int deviceID)
		{
			var searchResult = ServiceProxy.Search(new DeviceSearchCriteria
			{
				Id = new EntityKey {Value = deviceID}
			}, OperationContext);

			// An empty result means the device is unknown to the service; when several match, only
			// the first is used.
			if (searchResult.Length == 0)
				throw new InvalidOperationException(ResourceHelper.GetAssemblyString("DeviceNotRegistered"));

			return searchResult[0];
		}

		private static MDMException WrapAwException(AirWatchLoggedServiceException awException)
		{
			// The message text comes from an assembly resource, filled with the error code,
			// message and identifier in that order.
			return new MDMException(ResourceHelper.GetAssemblyString("AwExceptionWrapMessage", awException.ErrorCode, awException.Message, awException.Identifier));
		}
	}
}
