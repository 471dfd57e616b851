/*
 * Reads location-group data from the location-group WCF service. GetLocationGroupsHierarchy loads
 * the whole hierarchy and narrows it to the subtree whose root matches the configured
 * LocationGroupName, using a case-insensitive depth-first search. It converts that subtree
 * recursively to MobileLocationGroupWithChildren and caches it in _locationGroup for the
 * instance's lifetime. LoadLocationGroup fetches one group's full entity by id, including country
 * and parent. Both turn service faults into MDMException, and the cache is filled only when a
 * group was found, so a miss leaves it null and the next call loads again.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Valnonex.MobileManagement.BizLogic.Api.LocationGroupService.V_6_1;
using Valnonex.MobileManagement.BizLogic.Api.DataContracts;
using Valnonex.MobileManagement.BizLogic.Configuration;

namespace Valnonex.MobileManagement.BizLogic.Api.V_6_1
{
    public class MobileLocationGroupService : ServiceBase<LocationGroupServiceClient, ILocationGroupService>
    {
        /// <summary>Ctor</summary>
        public MobileLocationGroupService(ServiceConnectionInfo info)
            : base(info, "LocationGroupServiceEndpoint")
        { }

        /// <summary>Operation context</summary>
        private AWOperationContext OperationContext
        {
            // A new context is built on each read, carrying the connection's UserAccount as
            // identity name.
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

        /// <summary>Cached Location group hierarchy</summary>
        private MobileLocationGroupWithChildren _locationGroup;

        /// <summary>Gets Location group hierarchy from MDM solution.
        /// Result is chached to avoid network procedures, and because the one MobileManagement object works with single 
        /// Location group at time.
        /// </summary>
        /// <returns>Recursive search result</returns>
        public MobileLocationGroupWithChildren GetLocationGroupsHierarchy()
        {
            try
            {
                // Only the first successful lookup hits the network; later calls return the cached
                // tree even if the connection's group name changes afterwards.
                if (_locationGroup == null)
                {
                    string name = this.ServiceConnectionInfo.LocationGroupName;
                    // The whole hierarchy is loaded in one call; narrowing to the configured group
                    // happens locally.
                    LocationGroupSearchResult group = ServiceProxy.LoadHierarchy(OperationContext);
                    // A null or empty configured name keeps the full hierarchy from its root.
                    if (!string.IsNullOrEmpty(name))
                        group = FindChildLocationGroup(name, group);
                    // A name with no match leaves group null, so nothing is cached and this method
                    // returns null.
                    if (group == null)
                    {
                        // A miss is only logged, not thrown, so callers must handle a null result.
                        Log.Warning("MDM: Search of the Location group with name '{0}' for user {1} not found.", name, ServiceConnectionInfo.UserAccount);
                    }
                    else
                    {
                        _locationGroup = GetMobileLocationGroupFromAWContract(group);
                    }
                }
                return _locationGroup;
            }
            catch (FaultException<AirWatchLoggedServiceException> faultEx)
            {
                throw WrapAwException(faultEx.Detail);
            }
        }

        /// <summary>Get location group, including country</summary>
        /// <param name="lg">lacation group entry</param>
        /// <returns>location group result</returns>
        public MobileLocationGroup LoadLocationGroup(MobileLocationGroupWithChildren lg)
        {
            try
            {
                // Logs the group name, id and current thread name before the network call.
                Log.Debug("Getting location group {0}:{1}. Thread: {2}", lg.Name, lg.Id, Thread.CurrentThread.Name);
                // Loads by the id from the given tree node only; the name is used just for
                // logging.
                var entity = ServiceProxy.Load(new EntityKey { Value = lg.Id }, OperationContext);
                // Country and Id are read without checks, so the loaded entity must carry both.
                return new MobileLocationGroup
                {
                    Id = entity.Id.Value,
                    ActivationCode = entity.CustomerCode,
                    CountryCode = entity.Country.Id.Value,
                    CountryName = entity.Country.Text,
                    ParentId = entity.ParentLocationGroupReference == null ? -1 : entity.ParentLocationGroupReference.Id.Value,
                    Name = entity.Name
                };
            }
            catch (FaultException<AirWatchLoggedServiceException> faultEx)
            {
                // Catch clauses of one try do not catch each other, so the MDMException thrown
                // here is not logged by the general handler below.
                throw WrapAwException(faultEx.Detail);
            }
            catch (Exception)
            {
                // Reached only for non-fault failures. It logs the identity name and the proxy's
                // client certificate, then rethrows.
                Log.Warning("Failed UpdateLocationGroup. Context: {0}. Cert: {1}", OperationContext.Identity.Name, ServiceProxy.ClientCredentials.ClientCertificate.Certificate);
                // A bare throw keeps the original exception and its stack trace.
                throw;
            }
        }

        #region Private Implementation

        /// <summary>Searches child location group by the given location group name
        /// </summary>
        /// <param name="groupName">group search criteria</param>
        /// <param name="group">search start point</param>
        /// <returns>result</returns>
        private static LocationGroupSearchResult FindChildLocationGroup(string groupName, LocationGroupSearchResult group)
        {
            // Null children stop the recursion at leaves.
            if (group == null) return null;
            // Comparison uses the current culture, ignoring case; "east" matches "East".
            if (String.Compare(group.Name, groupName, StringComparison.CurrentCultureIgnoreCase) == 0)
                return group;
            // A group without children and without a matching name ends this branch.
            if (group.ChildLocationGroups == null) return null;

            // Depth-first pre-order, and since Select is lazy, FirstOrDefault stops at the first
            // hit. With root children East (child Sales) and Sales, a search for "sales" returns
            // East's Sales.
            return group.ChildLocationGroups.Select(childGroup => FindChildLocationGroup(groupName, childGroup)).
                       FirstOrDefault(foundGroup => foundGroup != null);
        }

        /// <summary>Recursive converter from web service Location group to user group.</summary>
        /// <param name="group">location group to convert</param>
        /// <returns>converted group</returns>
        private static MobileLocationGroupWithChildren GetMobileLocationGroupFromAWContract(LocationGroupSearchResult group)
        {
            // Null children become an empty array, so consumers of the converted tree can iterate
            // without null checks.
            MobileLocationGroupWithChildren result = new MobileLocationGroupWithChildren
                {
                    Id = group.Id.Value,
                    Name = group.Name,
                    ChildLocationGroups = new MobileLocationGroupWithChildren[group.ChildLocationGroups != null ? group.ChildLocationGroups.Length : 0]
                };
            // Each child is converted recursively in place, so the converted tree keeps the
            // service's child order.
            if (group.ChildLocationGroups != null)
            {
                for (int i = 0; i < group.ChildLocationGroups.Length; i++)
                {
                    result.ChildLocationGroups[i] = GetMobileLocationGroupFromAWContract(group.ChildLocationGroups[i]);
                }
            }
            return result;
        }
        #endregion

        /// <summary>Wraps AirWatchLoggedServiceException into MDMException and returns it</summary>
        /// <param name="awException">exception to wrap</param>
        /// <returns>wrapped exception</returns>
        private static MDMException WrapAwException(AirWatchLoggedServiceException awException)
        {
            // The message uses the same fixed format as the enrollment service; only the text
            // reaches MDMException.
            return new MDMException(string.Format("An MDM API error occurred. Code: {0}. Message: '{1}'. Id: {2}", awException.ErrorCode, awException.Message, awException.Identifier));
        }
    }
}
