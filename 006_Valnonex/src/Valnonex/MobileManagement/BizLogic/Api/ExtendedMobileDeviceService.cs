/*
 * Fetches the devices of a location group and each device's configuration profiles from the M42
 * device web service, and maps the service entities onto MobileDevice and
 * MobileConfigurationProfile objects. Every call goes through the ServiceProxy inherited from
 * ServiceBase and carries a freshly built operation context naming the connection's user account.
 * Both public methods catch FaultException<AirWatchLoggedServiceException> and rethrow it as
 * MDMException, while their argument checks throw straight through. Callers use the class inside
 * using blocks, one short series of calls per instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using talnerex.SPS.Connectors;
using AirWatchClient.Valnonex.MobileManagement.BizLogic.Api.M42DeviceService;
using System.ServiceModel;
using Valnonex.MobileManagement.BizLogic.Api.DataContracts;

namespace Valnonex.MobileManagement.BizLogic.Api
{
    /// <summary>
    /// Wraps the M42DeviceService client.
    /// </summary>
    public class ExtendedMobileDeviceService : ServiceBase<M42DeviceServiceClient, IM42DeviceService>
    {
        /// <summary>
        /// The endpoint configuration name is handed to the base class along with the connection
        /// info.
        /// </summary>
        public ExtendedMobileDeviceService(ServiceConnectionInfo info)
            : base(info, "M42DeviceServiceEndpoint")
        {
        }

        /// <summary>
        /// A new context is built on every read, so each service call names the current
        /// ServiceConnectionInfo.UserAccount rather than a stored copy.
        /// </summary>
        private AWOperationContext OperationContext
        {
            get
            {
                return new AWOperationContext
                {
                    Identity = new ServiceIdentity { Name = ServiceConnectionInfo.UserAccount }
                };
            }
        }

        /// <summary>
        /// Gets devices from specified location group.
        /// </summary>
        /// <param name="locationGroupId">The location group id.</param>
        /// <returns>Devices of specified location group.</returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Thrown if <paramref name="locationGroupId"/> is not defined.
        /// </exception>
        /// <exception cref="MDMException">
        /// Thrown if there was an error during service operation.
        /// </exception>
        public IList<MobileDevice> GetDevicesFromLocationGroup(int locationGroupId, MobileDeviceImportFilterCriteria filterCriteria)
        {
            // Only FaultException<AirWatchLoggedServiceException> is caught below, so the
            // ArgumentOutOfRangeException from the id check leaves the method unwrapped, as does
            // any other exception.
            try
            {
                // Zero and negative ids are rejected before any request reaches the service.
                if (locationGroupId <= 0)
                    throw new ArgumentOutOfRangeException("locationGroupId", "MDM Location Group Id is undefined");

                // With no criteria the filter entry stays null, and the service gets only the
                // location group key.
                MobileDeviceFilterEntry filterEntity = null;
                if (filterCriteria != null)
                {
                    filterEntity = new MobileDeviceFilterEntry
                        {
                            Usernames = filterCriteria.Usernames,
                            LocationGroupsIds = filterCriteria.LocationGroupsIds
                        };
                }

                // The group id is wrapped in an EntityKey, and each returned entity is copied into
                // a new MobileDevice below.
                var resultEntities = ServiceProxy.GetFilteredDevicesFromLocationGroup(
                    new EntityKey() {Value = locationGroupId}, filterEntity, OperationContext);
                var result = new List<MobileDevice>();

                foreach (var entity in resultEntities)
                {
                    // Most fields copy across unchanged, with two conversions. A LastPingDate
                    // equal to DateTime.MinValue or DateTime.MaxValue becomes null, so neither
                    // extreme is reported as a ping date. PasscodePresent is true only for the
                    // exact string "Y", so null (treated as "N"), "N" or lower-case "y" all give
                    // false. LocationGroupId, read through DeviceLocationGroupID.Value, is the key
                    // LocationGroupMobileDevices uses to attach location paths.
                    result.Add(
                        new MobileDevice
                            {
                            Name = entity.FriendlyName,
                            IsComprised = entity.IsCompromised,
                            LastPingDate = (entity.LastPingDate == DateTime.MinValue || entity.LastPingDate == DateTime.MaxValue) ? (DateTime?)null : entity.LastPingDate,
                            ModelName = entity.ModelName,
                            OperatingSystemVersion = entity.OSVersion,
                            OwnershipAbbr = entity.OwnershipAbbr,
                            PasscodePresent = (entity.PasscodePresent ?? "N") == "Y",
                            PhoneNumber = entity.PhoneNumber,
                            PlatformName = entity.PlatformName,
                            OwnerUserName = entity.UserName,
                            ActivationCode = entity.ActivationCode,
                            AssetNumber = entity.AssetNumber,
                            Description = entity.Description,
                            IMEA = entity.IMEA,
                            Id = entity.Id,
                            IsEnrolled = entity.IsEnrolled,
                            LocationGroupId = entity.DeviceLocationGroupID.Value,
                            LocationGroupName = entity.DeviceLocationGroupName,
                            LocationName = entity.LocationName,
                            OEMInfo = entity.OEMInfo,
                            OwnerEmailAddress = entity.OwnerEmailAddress,
                            OwnerFirstName = entity.OwnerFirstName,
                            OwnerLastName = entity.OwnerLastName,
                            SerialNumber = entity.SerialNumber,
                            DeviceTypeText = entity.DeviceTypeText,
                            DeviceTypeValue = entity.DeviceTypeValue
                            });
                }
                // The list keeps the order the service returned, and an empty result array gives
                // an empty list.
                return result;
            }
            catch (FaultException<AirWatchLoggedServiceException> fe)
            {
                // Only the fault detail is passed on, and WrapAwException turns its code, message
                // and identifier into the MDMException text.
                throw WrapAwException(fe.Detail);
            }
        }

        /// <summary>
        /// Gets the device configuration profiles.
        /// </summary>
        /// <param name="deviceId">The device id.</param>
        /// <returns>Array of <see cref="MobileConfigurationProfile"/></returns>
        /// <exception cref="MDMException">
        /// Thrown if there is an error into MDM service.
        /// </exception>
        public MobileConfigurationProfile[] GetDeviceConfigurationProfiles(int deviceId)
        {
            try
            {
                // As in the device query, non-positive ids stop here, and this exception is not
                // converted by the fault handler below.
                if (deviceId <= 0)
                {
                    throw new ArgumentNullException("deviceId");
                }

                // One result object comes back, holding the profile summaries, the device id and a
                // DetailedProfiles array that may be null.
                var result = ServiceProxy.GetConfigurationProfilesForDevice(GetDeviceEntity(deviceId), OperationContext);
                // The output has exactly one slot per summary, so the profile order follows
                // ConfigurationProfileSamples.
                var profiles = new MobileConfigurationProfile[result.ConfigurationProfileSamples.Length];
                for (int i = 0; i < result.ConfigurationProfileSamples.Length; i++)
                {
                    var apiProfile = result.ConfigurationProfileSamples[i];
                    // The profile id is both the output Id and the key for finding the matching
                    // detailed profile below.
                    var profileId = apiProfile.ManagedProfileId.Value;
                    // Each profile starts with the device id from the service result as its only
                    // related device and is marked published. LocationGroupMobileDevices appends
                    // further device ids when it merges profiles across devices.
                    profiles[i] = new MobileConfigurationProfile
                    {
                        Id = profileId,
                        Name = apiProfile.Name,
                        Version = apiProfile.Version,
                        Description = apiProfile.Description,
                        RemovalDisallowed = apiProfile.RemovalDisallowed,
                        IsManaged = apiProfile.IsManaged,
                        RelatedDeviceIds = new int[] { result.DeviceId.Value },
                        IsPublished = true
                    };

                    // Without detailed profiles, only the summary fields are filled, and
                    // assignment, sensitivity, importance and the other detail fields keep their
                    // defaults.
                    if (result.DetailedProfiles != null)
                    {
                        // The first detailed entry with the same ManagedProfileId is taken, and
                        // any later entry with that id is ignored.
                        var detailedProfile =
                            result.DetailedProfiles.FirstOrDefault(profile => profileId == profile.ManagedProfileId);
                        if (detailedProfile != null)
                        {
                            // Each lookup value arrives as a name plus an id. The name goes to the
                            // Text or Name property, and the id, read through .Value, goes to the
                            // matching numeric property.
                            profiles[i].AssignmentTypeText = detailedProfile.AssignmentType.Name;
                            profiles[i].AssignmentTypeValue = detailedProfile.AssignmentType.Id.Value;
                            profiles[i].SensitivityText = detailedProfile.Sensitivity.Name;
                            profiles[i].SensitivityValue = detailedProfile.Sensitivity.Id.Value;
                            profiles[i].ImportanceText = detailedProfile.Importance.Name;
                            profiles[i].ImportanceValue = detailedProfile.Importance.Id.Value;
                            profiles[i].IsActive = detailedProfile.IsActive;
                            profiles[i].Platform = detailedProfile.Platform;
                            profiles[i].ModelName = detailedProfile.ModelName;
                            profiles[i].ManagedByName = detailedProfile.ManagedBy.Name;
                            profiles[i].ManagedById = detailedProfile.ManagedBy.Id.Value;
                            profiles[i].DeviceLiabilityText = detailedProfile.DeviceLiability.Name;
                            profiles[i].DeviceLiabilityValue = detailedProfile.DeviceLiability.Id.Value;
                            profiles[i].MinimumOperatingSystem = detailedProfile.MinimumOperatingSystem;
                        
                            // fill overrides from detailed profile
                            if (string.IsNullOrEmpty(profiles[i].Description))
                                profiles[i].Description = detailedProfile.Description;
                            // The detailed name wins only when it is non-empty and differs
                            // ignoring case. For example, a summary "Wifi" and a detailed name
                            // "WIFI" compare equal, so "Wifi" is kept, while "Wifi Corp" would
                            // replace it. The description line above fills in only when the
                            // summary had none.
                            if (!string.IsNullOrEmpty(detailedProfile.Name) && string.Compare(detailedProfile.Name, profiles[i].Name, true) != 0)
                                profiles[i].Name = detailedProfile.Name;
                        }
                    }
                }
                return profiles;
            }
            catch (FaultException<AirWatchLoggedServiceException> fe)
            {
                throw WrapAwException(fe.Detail);
            }
        }

        /// <summary>
        /// The entity carries only the id key, which is all the profile call sends to identify the
        /// device.
        /// </summary>
        private static DeviceEntity GetDeviceEntity(int deviceId)
        {
            return new DeviceEntity
            {
               Id = new EntityKey
               {
                   Value = deviceId
               }
            };
        }

        private static DeviceEntity FindDevice(int deviceId)
        {
            return new DeviceEntity
            {
                Id = new EntityKey
                {
                    Value = deviceId
                }
            };
        }

        /// <summary>
        /// The caller throws the returned exception. Its message combines ErrorCode, Message and
        /// Identifier, and the fault is not attached as an inner exception.
        /// </summary>
        private static MDMException WrapAwException(AirWatchLoggedServiceException awException)
        {
            return new MDMException(string.Format("An MDM API error occurred. Code: {0}. Message: '{1}'. Id: {2}", awException.ErrorCode, awException.Message, awException.Identifier));
        }
    }
}
