/*
 * Resolves the configured parent location group, fetches its devices once and caches them, then
 * queries configuration profiles and installed applications device by device from that cached
 * list. Location groups are walked as a tree. One depth-first pass loads full group details, and
 * another builds slash-separated paths that are written onto each device. Each remote call opens
 * its own service wrapper in a using block, which is disposed when the call returns. The profile
 * and application queries both start by calling GetDevices, so they fail the same way it does.
 */
namespace Valnonex.MobileManagement.BizLogic.Api
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;

    using AirWatchClient.Valnonex.MobileManagement.BizLogic.Api.M42DeviceService;

    using Valnonex.MobileManagement.BizLogic.Api.DataContracts;

    using talnerex.SPS.Connectors;
    using talnerex.SPS.Instrumentation;

    /// <summary>
    ///     The <see cref="LocationGroupMobileDevices"/> class provides a search for mobile devices 
    ///     within the specified Location Group and its sub Groups.
    /// </summary>
    public class LocationGroupMobileDevices : MobileManagementGatewayBase, ILocationGroupMobileDevices
    {
        /// <summary>
        /// Null unless the internal constructor sets it. It is passed unchanged to the device
        /// query, where null leaves the filter entry null.
        /// </summary>
        private MobileDeviceImportFilterCriteria _importDevicesFilterCriteria;

        /// <summary>
        /// Filled by the first successful GetDevices call and never reset, so later calls return
        /// the same list object with its location paths already set.
        /// </summary>
        private IList<MobileDevice> _foundDevices;

        internal string[] ImportOnlyDevicesOfUsers { get; set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="LocationGroupMobileDevices"/> class.
        /// </summary>
        /// <param name="info">The connection info.</param>
        public LocationGroupMobileDevices(ServiceConnectionInfo info)
            : base(info)
        {
        }

        internal LocationGroupMobileDevices(ServiceConnectionInfo info, MobileDeviceImportFilterCriteria filterCriteria)
            : this(info)
        {
            _importDevicesFilterCriteria = filterCriteria;
        }

        /// <summary>
        /// Gets a device list from the MDM environment.
        /// </summary>
        /// <returns>Device list.</returns>
        public IList<MobileDevice> GetDevices()
        {
            // If the group lookup or the service call throws, the cache stays null and the next
            // call tries again.
            if (_foundDevices == null)
            {
                var parentLocationGroup = GetParentLocationGroup();

                // A missing parent group is reported with the group name and the user account it
                // was looked up for.
                if (parentLocationGroup == null)
                    throw new InvalidOperationException(string.Format("MDM Location Group \"{0}\" not found in user \"{1}\" context", ParentLocationGroupName, ServiceConnectionInfo.UserAccount));

                using (var service = new ExtendedMobileDeviceService(ServiceConnectionInfo))
                {
                    _foundDevices = service.GetDevicesFromLocationGroup(parentLocationGroup.Id, _importDevicesFilterCriteria);
                }

                // Paths are written once, onto the freshly fetched list. Devices whose group is
                // outside the parent's tree get no path.
                SetLocationPathesForDevices(parentLocationGroup, _foundDevices);
            }
            // Logged on every call, whether or not the list came from the cache.
            Logger.Debug(string.Format("{0} devices imported", _foundDevices.Count));
            return _foundDevices;
        }


        /// <summary>
        ///     Gets the device configuration profiles.
        /// </summary>
        /// <returns></returns>
        public IList<MobileConfigurationProfile> GetDeviceConfigurationProfiles()
        {
            var devices = GetDevices();

            // Keyed by profile id, so a profile installed on several devices appears once in the
            // result.
            var uniqueProfiles = new Dictionary<long, MobileConfigurationProfile>();

            foreach (var device in devices)
            {
                // A new wrapper is created per device, so N devices mean N profile requests.
                using (var deviceManager = new ExtendedMobileDeviceService(ServiceConnectionInfo))
                {
                    var profiles = deviceManager.GetDeviceConfigurationProfiles(device.Id);
                    foreach (var newProfile in profiles)
                    {
                        MobileConfigurationProfile uniqueProfile = null;
                        // The first copy seen for an id is kept, and later copies from other
                        // devices contribute only their device id.
                        if (!uniqueProfiles.TryGetValue(newProfile.Id, out uniqueProfile))
                        {
                            uniqueProfiles.Add(newProfile.Id, uniqueProfile = newProfile);
                        }

                        // RelatedDeviceIds is an array, so it is copied to a list, extended with
                        // this device's id and stored back.
                        var deviceIdList = uniqueProfile.RelatedDeviceIds.ToList();
                        deviceIdList.Add(device.Id);

                        uniqueProfile.RelatedDeviceIds = deviceIdList.ToArray();
                    }
                }
            }

            return uniqueProfiles.Values.ToArray();
        }

        public IList<MobileDeviceApplication> GetDeviceApplications()
        {
            // Applications are not merged. The same app on two devices yields two entries, each
            // with its own DeviceId.
            var devices = GetDevices();

            var allApps = new List<MobileDeviceApplication>();

            foreach (var device in devices)
            {
                using (var deviceManager = new MobileDeviceDataService(ServiceConnectionInfo))
                {
                    var apps = deviceManager.GetDeviceApplications(device.Id);
                    allApps.AddRange(apps);
                }
            }

            return allApps.ToArray();
        }

        /// <summary>
        /// Gets full location group list (with configuration details)
        /// </summary>
        /// <returns>Array of <see cref="MobileLocationGroup"/> </returns>
        public IList<MobileLocationGroup> GetLocationGroups()
        {
            var result = GetLocationGroupList();
            foreach (var item in result)
            {
                // Every group is marked as needing a token and given the connection's
                // authentication value, replacing whatever the service returned.
                item.TokenRequired = true;
                item.Authentication = ServiceConnectionInfo.Authentication;
            }
            return result;
        }

        /// <summary>
        /// Adds lg's full details before recursing into its children, so the list comes out in
        /// depth-first pre-order with each parent ahead of its descendants. One service request is
        /// made per group.
        /// </summary>
        public void LoadFullLocationGroup(
            MobileLocationGroupWithChildren lg,
            List<MobileLocationGroup> list)
        {
            using (var service = new MobileLocationGroupService(ServiceConnectionInfo))
            {
                var mobileLocationGroup = service.LoadLocationGroup(lg);
                list.Add(mobileLocationGroup);
            }

            foreach (var childLg in lg.ChildLocationGroups)
            {
                LoadFullLocationGroup(childLg, list);
            }
        }

        /// <summary>
        /// Gets the location groups tree.
        /// </summary>
        /// <returns>Array of <see cref="MobileLocationGroup"/> </returns>
        public MobileLocationGroup[] GetLocationGroupList()
        {
            var list = new List<MobileLocationGroup>();
            MobileLocationGroupWithChildren result = null;
            using (var service = new MobileLocationGroupService(ServiceConnectionInfo))
            {
                // This wrapper is closed before the tree is walked, and LoadFullLocationGroup
                // opens its own wrapper per group.
                result = service.GetLocationGroupsHierarchy();
            }

            // A null hierarchy gives an empty array.
            if (result != null)
            {
                LoadFullLocationGroup(result, list);
            }

            return list.ToArray();
        }

        private static void SetLocationPathesForDevices(
            MobileLocationGroupWithChildren locationGroup,
            IList<MobileDevice> devices)
        {
            var locationGroupPathesById = new Dictionary<int, string>();

            // The parent group is the root of the path tree and starts from an empty prefix.
            BuildLocationGroupPathes(locationGroupPathesById, locationGroup, string.Empty);

            foreach (var device in devices)
            {
                string locationPath = null;
                // Devices whose group id is not in the dictionary keep their current
                // LocationFullPath.
                if (locationGroupPathesById.TryGetValue(device.LocationGroupId, out locationPath))
                {
                    device.LocationFullPath = locationPath;
                }
            }
        }

        private static void BuildLocationGroupPathes(
            Dictionary<int, string> pathes, 
            MobileLocationGroupWithChildren locationGroup, 
            string parentPath)
        {
            // A root named "Root" gets "/Root", and its child "Sales" gets "/Root/Sales", so every
            // path starts with a slash.
            var currentPath = parentPath + '/' + locationGroup.Name;

            // If an id occurs more than once in the tree, the first path this depth-first walk
            // records for it is kept.
            if(!pathes.ContainsKey(locationGroup.Id))
                pathes.Add(locationGroup.Id, currentPath);

            foreach (var childLocationGroup in locationGroup.ChildLocationGroups)
            {
                BuildLocationGroupPathes(pathes, childLocationGroup, currentPath);
            }
        }
    }
}
