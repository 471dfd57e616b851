using Valnonex.MobileManagement.BizLogic.Api.DataContracts;
using Valnonex.MobileManagement.BizLogic.Api.LocationGroupService;
using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;

namespace Valnonex.MobileManagement.BizLogic.Api
{
    /// <summary>
    /// The service provides the location group WCF proxy
    /// </summary>
    public class MobileLocationGroupService : ServiceBase<LocationGroupServiceClient, ILocationGroupService>
    {
        /// <summary>
        /// The location group, uses the cache instead of requesting from the server for each call
        /// </summary>
        private MobileLocationGroupWithChildren _locationGroup;

        /// <summary>
        /// Initializes a new instance of the <see cref="MobileLocationGroupService"/> class.
        /// </summary>
        /// <param name="info">The service information.</param>
        public MobileLocationGroupService(ServiceConnectionInfo info) : base(info, "LocationGroupServiceEndpoint")
        {
        }

        /// <summary>
        /// Returns the operation context.
        /// </summary>
        /// <value>The operation context.</value>
        private AWOperationContext OperationContext => new AWOperationContext
        {
            Identity = new ServiceIdentity {Name = ServiceConnectionInfo.UserAccount}
        };

        /// <summary>
        /// Gets the location group which is set in global configuration.
        /// </summary>
        /// <returns>The location group</returns>
        public MobileLocationGroupWithChildren GetLocationGroupsHierarchy()
        {
            try
            {
                // The hierarchy is fetched once per instance and cached; a failed lookup returns
                // null without caching, so the next call asks the server again.
                if (_locationGroup == null)
                {
                    var locationGroupName = ServiceConnectionInfo.LocationGroupName;
                    var hierarchy = ServiceProxy.LoadHierarchy(OperationContext);
                    // With no configured group name, the whole hierarchy from its root is used.
                    if (!string.IsNullOrEmpty(locationGroupName))
                        hierarchy = FindChildLocationGroup(locationGroupName, hierarchy);

                    // Null here means the configured name matched no group in the tree, or the
                    // service returned no hierarchy.
                    if (hierarchy == null)
                    {
                        Log.Warning("MDM: Search of the Location group with name '{0}' for user {1} not found.",
                            locationGroupName,
                            ServiceConnectionInfo.UserAccount);
                        return null;
                    }

                    _locationGroup = GetMobileLocationGroupFromAWContract(hierarchy);
                }

                return _locationGroup;
            }
            catch (FaultException<AirWatchLoggedServiceException> awException)
            {
                throw WrapAwException(awException.Detail);
            }
        }

        /// <summary>
        /// Loads the location group's properties as a <see cref="MobileLocationGroup" /> object.
        /// </summary>
        /// <param name="lg">The location group to load the properties.</param>
        /// <returns>
        /// Location group properties.
        /// </returns>
        public MobileLocationGroup LoadLocationGroup(MobileLocationGroupWithChildren lg)
	    {
            try
            {
                // Each call goes to the server; unlike the hierarchy, single group details are not
                // cached.
                Log.Debug("Getting location group {0}:{1}. Thread: {2}", lg.Name, lg.Id, Thread.CurrentThread.Name);
                LocationGroupEntity info = ServiceProxy.Load(new EntityKey { Value = lg.Id }, OperationContext);
                return new MobileLocationGroup
                {
                    Id = info.Id.Value,
                    ActivationCode = info.CustomerCode,
                    CountryCode = info.Country.Id.Value,
                    CountryName = info.Country.Text,
                    ParentId = info.ParentLocationGroupReference == null ? -1 : info.ParentLocationGroupReference.Id.Value,
                    Name = info.Name
                };
            }
            catch (FaultException<AirWatchLoggedServiceException> awException)
            {
                throw WrapAwException(awException.Detail);
            }
            catch (Exception)
            {
                // Non-fault failures are logged with the calling identity and client certificate,
                // then rethrown unchanged.
                Log.Warning("Failed UpdateLocationGroup. Context: {0}. Cert: {1}", OperationContext.Identity.Name, ServiceProxy.ClientCredentials.ClientCertificate.Certificate);
                throw;
            }
	    }

        /// <summary>
        /// Finds the child location group that has the specified group name.
        /// </summary>
        /// <param name="groupName">The group name.</param>
        /// <param name="group">The group to search.</param>
        /// <returns>The result.</returns>
        private static LocationGroupSearchResult FindChildLocationGroup(string groupName, LocationGroupSearchResult group)
        {
            if (group == null)
                return null;

            // Depth-first search with a case-insensitive match under the current culture; a node
            // is tested before its children, and the first match in child order wins. A null child
            // list ends that branch.
            return string.Compare(group.Name, groupName, StringComparison.CurrentCultureIgnoreCase) == 0
                ? group
                :
                group.ChildLocationGroups?.Select(childGroup => FindChildLocationGroup(groupName, childGroup))
                    .FirstOrDefault(foundGroup => foundGroup != null);
        }

        /// <summary>
        /// Copies the tree recursively, keeping child order; a missing child list becomes an empty
        /// array, so callers never see a null children array.
        /// </summary>
        private static MobileLocationGroupWithChildren GetMobileLocationGroupFromAWContract(LocationGroupSearchResult group)
        {
            var parent = new MobileLocationGroupWithChildren
            {
                Id = group.Id.Value,
                Name = group.Name,
                ChildLocationGroups = new MobileLocationGroupWithChildren[group.ChildLocationGroups != null ? group.ChildLocationGroups.Length : 0]

            };

            if (group.ChildLocationGroups != null)
            {
                for (var i = 0; i < group.ChildLocationGroups.Length; i++)
                {
                    parent.ChildLocationGroups[i] = GetMobileLocationGroupFromAWContract(group.ChildLocationGroups[i]);
                }
            }
            return parent;
        }

        private static MDMException WrapAwException(AirWatchLoggedServiceException awException)
        {
            return new MDMException($"An MDM API error occurred. Code: {awException.ErrorCode}. Message: '{awException.Message}'. Id: {awException.Identifier}");
        }

    }
}
