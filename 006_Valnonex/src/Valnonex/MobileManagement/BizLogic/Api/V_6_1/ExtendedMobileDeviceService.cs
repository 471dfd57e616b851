/*
 * Fetches device records and configuration profiles from the M42 device service proxy and converts
 * them into MobileDevice and MobileConfigurationProfile data contracts. Each public method checks
 * its id argument, builds a request entity and an AWOperationContext that carries the connection's
 * user account, calls ServiceProxy, and maps the returned fields one by one. Devices whose
 * platform name is on the connection settings' blacklist are dropped while mapping. Profile
 * samples are enriched with detailed profile data matched by managed profile id. Logged service
 * faults are rethrown as MDMException by WrapAwException.
 */
namespace Valnonex.MobileManagement.BizLogic.Api.V_6_1
{
    using AirWatchClient.Valnonex.MobileManagement.BizLogic.Api.M42DeviceService.V_6_1;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using Valnonex.MobileManagement.BizLogic.Api.DataContracts;

    /// <summary>
    /// Extends MDM device service with methods
    /// </summary>
    public class ExtendedMobileDeviceService : ServiceBase<M42DeviceServiceClient, IM42DeviceService>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExtendedMobileDeviceService"/> class.
        /// </summary>
        /// <param name="info">The information.</param>
        public ExtendedMobileDeviceService(ServiceConnectionInfo info)
            : base(info, "M42DeviceServiceEndpoint")
        {
        }

        /// <summary>
        /// A new context is built on every read, so each proxy call gets its own context whose
        /// identity name is the connection's user account at that moment.
        /// </summary>
        private AWOperationContext OperationContext
        {
            get
            {
                return new AWOperationContext()
                {
                    Identity = new ServiceIdentity() { Name = ServiceConnectionInfo.UserAccount }
                };
            }
        }

        /// <summary>
        /// Gets all devices in the location group and its child location groups.
        /// </summary>
        /// <param name="locationGroupId">The devices location group identifier.</param>
        /// <returns>
        /// Collection of devices
        /// </returns>
        public IList<MobileDevice> GetDevicesFromLocationGroup(int locationGroupId, MobileDeviceImportFilterCriteria filterCriteria)
        {
            try
            {
                // This check sits inside the try, but the catch below handles only logged service
                // faults, so the ArgumentOutOfRangeException reaches the caller unchanged.
                if (locationGroupId <= 0) throw new ArgumentOutOfRangeException("locationGroupId", "MDM Location Group Id is undefined");

                // Stays null when no criteria are given, and the service call then receives a null
                // filter.
                MobileDeviceFilterEntry filter = null;

                if (filterCriteria != null)
                {
                    filter = new MobileDeviceFilterEntry()
                    {
                        // Only import devices, which belongs to one of these users
                        Usernames = filterCriteria.Usernames,
                        LocationGroupsIds = filterCriteria.LocationGroupsIds
                    };
                }

                // The location group id is wrapped in an EntityKey. A logged service fault raised
                // here is translated by the catch at the end of the method.
                MobileDeviceEntity[] devices = ServiceProxy.GetFilteredDevicesFromLocationGroup(new EntityKey() { Value = locationGroupId }, filter, OperationContext);
                List<MobileDevice> convertedDevices = new List<MobileDevice>();
                foreach (var device in devices)
                {
                    // Blacklisted platforms are skipped before any mapping, so they never appear
                    // in the returned list.
                    if (IsPlatformInBlackList(device.PlatformName)) continue;

                    var d = new MobileDevice()
                    {
                        Name = device.FriendlyName,
                        IsComprised = device.IsCompromised,
                        PhoneNumber = device.PhoneNumber,
                        LocationGroupName = device.DeviceLocationGroupName,
                        LocationGroupId = device.DeviceLocationGroupID.Value,
                    };

                    var lastPingDate = device.LastPingDate;
                    d.LastPingDate = (lastPingDate == DateTime.MinValue || lastPingDate == DateTime.MaxValue) ? null : device.LastPingDate; // mobile device service sets a value of MinValue or MaxValue if no last ping exists
                    d.ModelName = device.ModelName;
                    d.OperatingSystemVersion = device.OSVersion;
                    d.OwnershipAbbr = device.OwnershipAbbr;
                    // A null value is treated as "N". Only an exact, case-sensitive "Y" yields
                    // true, so "y" or "Yes" both give false.
                    d.PasscodePresent = (device.PasscodePresent ?? "N" ) == "Y";
                    d.PlatformName = device.PlatformName;
                    d.OwnerUserName = device.UserName;
                    d.ActivationCode = device.ActivationCode;
                    d.AssetNumber = device.AssetNumber;
                    d.Description = device.Description;
                    d.IMEA = device.IMEA;
                    d.Id = device.Id;
                    d.IsEnrolled = (bool)device.IsEnrolled;
                    d.LocationName = device.LocationName;
                    d.OEMInfo = device.OEMInfo;
                    d.OwnerEmailAddress = device.OwnerEmailAddress;
                    d.OwnerFirstName = device.OwnerFirstName;
                    d.OwnerLastName = device.OwnerLastName;
                    d.SerialNumber = device.SerialNumber;
                    d.DeviceTypeText = device.DeviceTypeText;
                    d.DeviceTypeValue = device.DeviceTypeValue;
                    d.SimCardId = device.SimCardId;

                    convertedDevices.Add(d);
                }

                // Devices keep the order the service returned them in, minus the skipped ones. An
                // empty service result gives an empty list.
                return convertedDevices;
            }
            catch (FaultException<AirWatchLoggedServiceException> fault)
            {
                // Flattens the fault detail into an MDMException. Exceptions of other types pass
                // through untouched.
                throw WrapAwException(fault.Detail);
            }
        }

        bool IsPlatformInBlackList(string platformName)
        {
            // Defaults to false, so nothing is filtered when the connection info, its settings or
            // the blacklist is missing or empty.
            bool isInBlacklist = false;

            if (ServiceConnectionInfo != null && ServiceConnectionInfo.Settings != null && ServiceConnectionInfo.Settings.DevicePlatformBlackList != null && ServiceConnectionInfo.Settings.DevicePlatformBlackList.Length > 0)
            {
                // Array Contains uses default string equality, which is exact and case-sensitive.
                // For example, a blacklist entry "android" does not match a platform name
                // "Android".
                isInBlacklist = ServiceConnectionInfo.Settings.DevicePlatformBlackList.Contains(platformName);
            }

            return isInBlacklist;
        }

        /// <summary>
        /// Gets the configuration profiles for device.
        /// </summary>
        /// <param name="deviceId">The devices identifier.</param>
        /// <returns>Collection of MobileConfigurationProfile instances</returns>
        public MobileConfigurationProfile[] GetDeviceConfigurationProfiles(int deviceId)
        {
            try
            {
                // Ids of zero or below are rejected before any service call. This exception is not
                // caught by the fault handler below.
                if (deviceId <= 0)
                {
                    throw new ArgumentNullException("deviceId");
                }

                var awProfiles = this.ServiceProxy.GetConfigurationProfilesForDevice(
                    GetDeviceEntity(deviceId), this.OperationContext);
                // One slot per profile sample, so index i in the loop always matches the sample at
                // the same position.
                var profiles = new MobileConfigurationProfile[awProfiles.ConfigurationProfileSamples.Length];
                for (var i = 0; i < awProfiles.ConfigurationProfileSamples.Length; i++)
                {
                    var item = awProfiles.ConfigurationProfileSamples[i];
                    // The first part of the profile key is widened to long. It serves both as the
                    // contract Id and as the key for finding the matching detailed profile.
                    var profileId = (long)item.Id.Value1;

                    profiles[i] = new MobileConfigurationProfile
                    {
                        Id = profileId,
                        Name = item.Name,
                        Version = item.Version,
                        Description = item.Description,
                        RemovalDisallowed = item.RemovalDisallowed,
                        IsManaged = item.IsManaged,
                        RelatedDeviceIds = new[] { awProfiles.DeviceId.Value },
                        IsPublished = true // API only returns published profiles
                    };

                    // Fill additional details
                    if (awProfiles.DetailedProfiles != null)
                    {
                        // The first detailed profile with an equal ManagedProfileId is used. With
                        // no match, the profile keeps only the sample fields set above.
                        var detailed = awProfiles.DetailedProfiles.FirstOrDefault(detailedProfile => profileId == detailedProfile.ManagedProfileId);

                        if (detailed != null)
                        {
                            profiles[i].AssignmentTypeText = detailed.AssignmentType.Name;
                            profiles[i].AssignmentTypeValue = detailed.AssignmentType.Id.Value;
                            profiles[i].SensitivityText = detailed.Sensitivity.Name;
                            profiles[i].SensitivityValue = detailed.Sensitivity.Id.Value;
                            profiles[i].ImportanceText = detailed.Importance.Name;
                            profiles[i].ImportanceValue = detailed.Importance.Id.Value;
                            profiles[i].IsActive = detailed.IsActive;
                            profiles[i].Platform = detailed.Platform;
                            profiles[i].ModelName = detailed.ModelName;
                            profiles[i].ManagedByName = detailed.ManagedBy.Name;
                            profiles[i].ManagedById = detailed.ManagedBy.Id.Value;
                            profiles[i].DeviceLiabilityText = detailed.DeviceLiability.Name;
                            profiles[i].DeviceLiabilityValue = detailed.DeviceLiability.Id.Value;
                            profiles[i].MinimumOperatingSystem = detailed.MinimumOperatingSystem;

                            // The detailed description and name replace the sample values only
                            // when they are non-empty and differ ignoring case. For example, a
                            // sample "Wifi" with detailed "WIFI" keeps "Wifi", while a detailed
                            // "Corporate Wifi" replaces it.
                            if (!string.IsNullOrEmpty(detailed.Description) && (string.Compare(detailed.Description, profiles[i].Description, true) != 0)) profiles[i].Description = detailed.Description;
                            if (!string.IsNullOrEmpty(detailed.Name) && (string.Compare(detailed.Name, profiles[i].Name, true) != 0)) profiles[i].Name = detailed.Name;
                        }
                    }
                }

                // Every returned profile lists only the device id from the response in
                // RelatedDeviceIds.
                return profiles;
            }
            catch (FaultException<AirWatchLoggedServiceException> fault)
            {
                throw WrapAwException(fault.Detail);
            }
        }

        /// <summary>
        /// Builds a minimal request entity whose only populated member is the device id key.
        /// </summary>
        private static DeviceEntity GetDeviceEntity(int deviceId)
        {
            return new DeviceEntity()
            {
                Id = new EntityKey()
                {
                    Value = deviceId
                }
            };
        }

        private static DeviceEntity FindDevice(int deviceId)
        {
            return new DeviceEntity()
            {
                Id = new EntityKey()
                {
                    Value = deviceId
                }
            };
        }

        /// <summary>
        /// The message embeds the fault's error code, message and identifier. The resulting
        /// exception carries only this formatted text.
        /// </summary>
        private static MDMException WrapAwException(AirWatchLoggedServiceException awException)
        {
            return new MDMException(
                string.Format(
                    "An MDM API error occurred. Code: {0}. Message: '{1}'. Id: {2}",
                    awException.ErrorCode,
                    awException.Message,
                    awException.Identifier));
        }
    }
}
