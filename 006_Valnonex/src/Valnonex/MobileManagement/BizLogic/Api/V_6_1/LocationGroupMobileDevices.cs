namespace Valnonex.MobileManagement.BizLogic.Api.V_6_1
{
    using Valnonex.MobileManagement.BizLogic.Api.DataContracts;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using talnerex.SPS.Instrumentation;

    /// <summary>
    /// Adapter for MDM device service to import devices from a location group.
    /// </summary>
    public class LocationGroupMobileDevices : MobileManagementGatewayBase, ILocationGroupMobileDevices, IDisposable
    {
        /// <summary>
        /// Null means the service is called without a filter.
        /// </summary>
        private MobileDeviceImportFilterCriteria _importDevicesFilterCriteria;
        /// <summary>
        /// Caches the first import. Later calls to GetDevices, and the profile and application
        /// queries, reuse it until the instance is thrown away.
        /// </summary>
        private IList<MobileDevice> _foundDevices;

        internal string[] ImportOnlyDevicesOfUsers { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="LocationGroupMobileDevices" /> class.
        /// </summary>
        /// <param name="info">The information.</param>
        public LocationGroupMobileDevices(ServiceConnectionInfo info)
            : base(info)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LocationGroupMobileDevices" /> class.
        /// </summary>
        /// <param name="info">The information.</param>
        /// <param name="filterCriteria">The filter filterCriteria.</param>
        internal LocationGroupMobileDevices(ServiceConnectionInfo info, MobileDeviceImportFilterCriteria filterCriteria) : this(info)
        {
            _importDevicesFilterCriteria = filterCriteria;
        }

        /// <summary>
        /// Imports the list of mobile devices a from location group.
        /// </summary>
        /// <returns>
        /// The collection of <see cref="MobileDevice" />s.
        /// </returns>
        public IList<MobileDevice> GetDevices()
        {
            // The service is queried only once per instance. Later calls return the same list
            // without asking the service again.
            if (_foundDevices == null)
            {
                MobileLocationGroupWithChildren locationGroup = GetParentLocationGroup();

                // A missing parent group is reported with the group name and the account, because
                // lookups depend on what that user can see.
                if (locationGroup == null)
                    throw new InvalidOperationException(string.Format("MDM Location Group \"{0}\" not found in user \"{1}\" context", this.ParentLocationGroupName, this.ServiceConnectionInfo.UserAccount));

                Logger.Debug(string.Format("Parent Location group ID: {0}", locationGroup.Id));

                // Import devices
                // To support future API versions we cannot use a fixed service client, so we need to break in the API scheme to get the right client version
                using (var deviceService = new ExtendedMobileDeviceService(this.ServiceConnectionInfo))
                {
                    // The service client is disposed straight after the call. The returned list
                    // stays valid after that.
                    _foundDevices = deviceService.GetDevicesFromLocationGroup(locationGroup.Id, _importDevicesFilterCriteria);
                }

                // Paths are set on the cached device objects themselves, so later callers see them
                // without a new lookup.
                SetLocationPathesForDevices(locationGroup, _foundDevices);
            }

            Logger.Debug(string.Format("{0} devices imported", _foundDevices.Count));
            return _foundDevices;
        }

        /// <summary>
        /// Gets the device configuration profiles.
        /// </summary>
        /// <returns></returns>
        public IList<MobileConfigurationProfile> GetDeviceConfigurationProfiles()
        {
            // The devices are read through the cache, so the first call here may trigger the
            // import.
            var devices = GetDevices();
            // Profiles are merged by id across devices, so each profile appears once in the
            // result.
            var confingurationProfiles = new Dictionary<long, MobileConfigurationProfile>();

            // Query configuration profiles of devices
            foreach (var device in devices)
            {
                // To support future API versions we cannot use a fixed service client, so we need to break in the API scheme to get the right client version
                using (var deviceService = new ExtendedMobileDeviceService(this.ServiceConnectionInfo))
                {
                    // One service call is made for each device, so the number of requests grows
                    // with the number of devices.
                    MobileConfigurationProfile[] deviceCProfiles = deviceService.GetDeviceConfigurationProfiles(device.Id);
                    foreach (MobileConfigurationProfile profile in deviceCProfiles)
                    {
                        MobileConfigurationProfile existingProfile = null;
                        // The first device that reports a profile provides the object that is
                        // kept. Later devices only add their ids to it.
                        if (!confingurationProfiles.TryGetValue(profile.Id, out existingProfile))
                        {
                            confingurationProfiles.Add(profile.Id, existingProfile = profile);
                        }

                        // The id list is an array, so it is copied, extended and replaced for each
                        // device.
                        List<int> devicesToRelate = existingProfile.RelatedDeviceIds.ToList();
                        devicesToRelate.Add(device.Id);
                        existingProfile.RelatedDeviceIds = devicesToRelate.ToArray();
                    }
                }
            }

            // The order follows the dictionary and is not guaranteed to follow device order.
            return confingurationProfiles.Values.ToArray();
        }

        /// <summary>
        /// Gets the device applications.
        /// </summary>
        public IList<MobileDeviceApplication> GetDeviceApplications()
        {
            // Applications are not merged. The same app on several devices appears once per
            // device, told apart by DeviceId.
            var devices = GetDevices();
            var applications = new List<MobileDeviceApplication>();

            // Query applications of devices
            foreach (var device in devices)
            {
                // To support future API versions we cannot use a fixed service client, so we need to break in the API scheme to get the right client version
                using (var service = new MobileDeviceDataService(this.ServiceConnectionInfo))
                {
                    MobileDeviceApplication[] deviceApplications = service.GetDeviceApplications(device.Id);
                    applications.AddRange(deviceApplications);
                }
            }

            return applications.ToArray();
        }

        /// <summary>
        /// Gets the full location group list
        /// </summary>
        /// <returns></returns>
        public IList<MobileLocationGroup> GetLocationGroups()
        {
            var locationGroup = GetLocationGroupList();
            foreach (var lg in locationGroup)
            {
                // Every returned group is marked as needing a token and is given the connection's
                // authentication setting.
                lg.TokenRequired = true;
                lg.Authentication = ServiceConnectionInfo.Authentication;
            }
            return locationGroup;
        }

        /// <summary>
        /// Loads the full location group.
        /// </summary>
        /// <param name="lg">The lg.</param>
        /// <param name="list">The list.</param>
        public void LoadFullLocationGroup(MobileLocationGroupWithChildren lg, List<MobileLocationGroup> list)
        {
            // To support future API versions we cannot use a fixed service client, so we need to break in the API scheme to get the right client version
            using (var locationGroupService = new MobileLocationGroupService(this.ServiceConnectionInfo))
            {
                // The node is loaded before its children, so the list is in depth-first pre-order,
                // parent before child.
                MobileLocationGroup result = locationGroupService.LoadLocationGroup(lg);
                list.Add(result);
            }
            // ChildLocationGroups is enumerated without a null check, so leaf nodes are expected
            // to have an empty collection.
            foreach (var item in lg.ChildLocationGroups)
            {
                LoadFullLocationGroup(item, list);
            }
        }

        /// <summary>
        /// Gets the location group list.
        /// </summary>
        /// <returns></returns>
        public MobileLocationGroup[] GetLocationGroupList()
        {
            List<MobileLocationGroup> list = new List<MobileLocationGroup>();
            MobileLocationGroupWithChildren locationGroupsHierarchy = null;
            // To support future API versions we cannot use a fixed service client, so we need to break in the API scheme to get the right client version
            using (var locationGroupService = new MobileLocationGroupService(this.ServiceConnectionInfo))
            {
                locationGroupsHierarchy = locationGroupService.GetLocationGroupsHierarchy();
            }
            // When there is no hierarchy, the result is an empty array and no exception is thrown.
            if (locationGroupsHierarchy != null)
            {
                LoadFullLocationGroup(locationGroupsHierarchy, list);
            }

            return list.ToArray();
        }

        private static void SetLocationPathesForDevices(MobileLocationGroupWithChildren locationGroup, IList<MobileDevice> devices)
        {
            var knownPathes = new Dictionary<int, String>();
            // The root path starts from an empty string, so a root named "Global" yields "/Global"
            // and its child "US" yields "/Global/US".
            BuildLocationGroupPathes(knownPathes, locationGroup, "");
            foreach (var device in devices)
            {
                string path = null;
                // Devices whose group is not in the tree keep whatever LocationFullPath they
                // already had.
                if (knownPathes.TryGetValue(device.LocationGroupId, out path))
                {
                    device.LocationFullPath = path;
                }
            }
        }

        private static void BuildLocationGroupPathes(Dictionary<int, String> pathes, MobileLocationGroupWithChildren locationGroup, string parentPath)
        {
            var path = parentPath + "/" + locationGroup.Name;
            // When an id appears more than once, the first path found in depth-first order is kept
            // and later ones are ignored.
            if (!pathes.ContainsKey(locationGroup.Id))
                pathes.Add(locationGroup.Id, path);
            foreach (var childLocationGroup in locationGroup.ChildLocationGroups)
            {
                BuildLocationGroupPathes(pathes, childLocationGroup, path);
            }
        }

        /// <summary>
        /// Dispose method.
        /// </summary>
        public void Dispose()
        {
            base.Dispose();
        }
    }
}
