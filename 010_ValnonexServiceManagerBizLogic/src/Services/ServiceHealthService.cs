using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using Valnonex.Common;
using Valnonex.Common.Html;
using Valnonex.Common.Html.Helpers;
using Valnonex.Contracts.Common.Security;
using Valnonex.Contracts.ServiceManagement.DataContracts;
using Valnonex.Persistence.Contracts;
using Valnonex.Pandora.Contracts;
using Valnonex.ServiceManager.Contracts.DataContracts;
using Valnonex.ServiceManager.Contracts.ServiceContracts;
using talnerex.SPS.DataLayer;
using talnerex.SPS.Security;
using ConvertHelper = Valnonex.Common.ConvertHelper;

namespace Valnonex.ServiceManager.BizLogic.Services
{
    /// <summary>
    /// Serves the availability page: service health per user, service communications, and user
    /// subscriptions to health updates.
    /// </summary>
    internal class ServiceHealthService : IServiceHealthService
    {
        private static readonly ILog _logger = LogFactory.GetLog(typeof(ServiceHealthService));

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IDbProvider _dbProvider;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IPandoraUserProfile _userProfile = null;

        private const string _communicationClass = "ESMActivityClassCommunication";
        private static readonly Guid _subscriptionClassID = new Guid("05bb51ec-067d-f011-4f89-000c29e37e5a");
        private static readonly string _subscriptionClassName = "SPSServiceClassUserSubscription";
        
        public ServiceHealthService(IDbProvider dbProvider, IPandoraUserProfile userProfile)
        {
            this._dbProvider = dbProvider;
            this._userProfile = userProfile;
        }

        /// <summary>
        /// Returns the overall service health of the users scope services. This also includes information about whether all
        /// services are operational, and about when the health status of each service was last updated.
        /// </summary>
        /// <param name="userID">The user ID. If empty, the method returns the information based on the current logged user.</param>
        /// <returns>Overall service health of the users scope services.</returns>
        public ServiceHealthResponse GetServiceHealth(Guid userID = default(Guid))
        {
            // Resolved first so a caller who is not admin cannot read another user's subscription
            // flags.
            userID = GetActualUserID(userID);

            // The subquery yields the subscribed service ID for this user, or null when the user
            // has no subscription row for it.
            string subqueryQueryColumn =
                $"SUBQUERY({_subscriptionClassName} AS s, s.ServiceSubscribed, s.ServiceSubscribed = base.ID AND s.T(SPSUserClassBase).ID = '{userID}') AS ServiceSubscribed";

            // Runs without security filtering, so every service flagged for the availability
            // center is returned regardless of the user's rights.
            var rows = _dbProvider.GetUnsecureData(
                "SPSArticleClassBase",
                "ID, ISNULL(SSPName, Name) AS Name, SSPImagePath, ServiceType, CurrentAvailability, HealthStatusLastUpdate, " + subqueryQueryColumn,
                "UsedInTypeSPSArticleTypeService IS NOT NULL AND IncludeInServiceAvailabilityCenter = 1",
                row => new ServiceHealthInfo
                {
                    ID = row.Field<Guid>("ID"),
                    Name = row.Field<string>("Name"),
                    Image = row.Field<string>("SSPImagePath"),
                    Type = row.Field<int>("ServiceType"),
                    Status = (ServiceHealthStatus)row.Field<int>("CurrentAvailability"),
                    LastUpdate = row.Field<DateTime?>("HealthStatusLastUpdate") ?? DateTime.MinValue,
                    Subscribed = (row.Field<Guid?>("ServiceSubscribed") ?? Guid.Empty) != Guid.Empty,
                });

            // With no services, the default response is returned rather than
            // AllServicesOperational = true, which All would give for an empty array.
            if (rows.Length == 0)
            {
                _logger.Debug("SVC-HEALTH: No services found with visibility in Service Availability Center.");
                return new ServiceHealthResponse();
            }

            return new ServiceHealthResponse
            {
                AllServicesOperational = rows.All(s => s.Status == ServiceHealthStatus.Operational),
                ServiceHealthInfos = rows,
            };
        }

        /// <summary>
        /// Returns the communications (CommunicationTitle filled) for all services with visibility in the Service Availability center.
        /// Communications having a yellow or red update are placed after the other communications.
        /// </summary>
        /// <returns>Array of all ServiceCommunicationInfos for the services with visibility in the Service Availability center.</returns>
        public ServiceCommunicationInfo[] GetServiceCommunications(Guid userID = default(Guid))
        {
            userID = GetActualUserID(userID);
            List<ServiceCommunicationInfo> communicationInfoList = new List<ServiceCommunicationInfo>();

            // The reads below run inside this security context, unlike GetServiceHealth.
            using (new SpsBizLogicSecurityContext())
            {
                DataTable availabilityRows = _dbProvider.GetData("SPSArticleClassBase", "ID, ISNULL(SSPName, Name) AS Name, CurrentAvailability", "UsedInTypeSPSArticleTypeService IS NOT NULL AND IncludeInServiceAvailabilityCenter = 1");
                if (availabilityRows.Rows.Count == 0)
                {
                    _logger.Info("SVC-HEALTH: No services found with visibility in Service Availability Center.");
                    return Array.Empty<ServiceCommunicationInfo>();
                }

                foreach (var serviceRow in availabilityRows.Rows.Cast<DataRow>())
                {
                    Guid serviceId = serviceRow.Field<Guid>("ID");
                    string serviceName = serviceRow.Field<string>("Name");
                    var healthStatus = (ServiceHealthStatus) serviceRow.Field<int>("CurrentAvailability");

                    // Issues one query per service; a message is picked up from an incident whose
                    // ServiceAffected is the service, or from a change request linked to it
                    // through Services.
                    DataTable serviceMessageRows = _dbProvider.GetData("SPSActivityClassBase", "[Expression-ObjectID] AS ObjectID, CommunicationTitle",
                        $"VisibleInServiceAvailabilityCenter = 1 AND CommunicationTitle IS NOT NULL AND ((UsedInTypeSPSActivityTypeIncident IS NOT NULL AND T(SPSActivityClassIncident).ServiceAffected = '{serviceId}') OR (UsedInTypeSVMChangeRequestType IS NOT NULL AND Services.ID = '{serviceId}'))");
                    if (serviceMessageRows.Rows.Count == 0)
                    {
                        _logger.Debug("SVC-HEALTH: No communications found for service " + serviceName + ".");
                        continue;
                    }

                    // One ServiceCommunicationInfo per activity, so a service can appear several
                    // times with different titles.
                    foreach (var activityRow in serviceMessageRows.Rows.Cast<DataRow>())
                    {
                        // Details come from a further query per activity, newest first by
                        // CreatedDate.
                        ServiceCommunicationInfo communicationInfo = new ServiceCommunicationInfo
                        {
                            ServiceName = serviceName,
                            ServiceStatus = healthStatus,
                            Pinned = false,
                            Title = activityRow.Field<string>("CommunicationTitle"),
                            Details = _dbProvider.GetData<CommunicationInfoDetails>(_communicationClass, "ID, CreatedDate, Message, Status", new QueryOptions
                            {
                                WhereExpression = $"[Expression-ObjectID] = '{activityRow.Field<Guid>("ObjectID")}'",
                                OrderBy = new[] { new Order { Column = "CreatedDate", Type = OrderType.Desc } }
                            }, row => new CommunicationInfoDetails
                            {
                                ID = row.Field<Guid>("ID"),
                                CreatedDate = row.Field<DateTime>("CreatedDate"),
                                Message = row.Field<string>("Message")
                                    // Add minimal required conversions for messages to be shown properly in html/js
                                    .HtmlDecode()
                                    .SanitizeHtml(),
                                Status = (CommunicationUpdateStatus)row.Field<int>("Status")
                            })
                        };
                        communicationInfoList.Add(communicationInfo);
                    }
                }
            }
            // OrderBy is stable, so entries keep their service and activity order within each
            // group; those with any yellow or red update go last. An entry with no details counts
            // as neither.
            IOrderedEnumerable<ServiceCommunicationInfo> orderedList = communicationInfoList.OrderBy(obj =>
                obj.Details.Any(d => d.Status == CommunicationUpdateStatus.Yellow ||
                                     d.Status == CommunicationUpdateStatus.Red) ? 1 : 0);
            return orderedList.ToArray();
        }

        /// <summary>
        /// Subscribes the user to service health notifications of the provided service.
        /// </summary>
        /// <param name="serviceID">The service ID.</param>
        /// <param name="userID">The user ID.</param>
        public void Subscribe(Guid serviceID, Guid userID = default(Guid))
        {
            // The resolved user, not the passed one, is the one subscribed and logged.
            userID = GetActualUserID(userID);

            // Only services linked to the service article type accept subscriptions; others throw
            // NotSupportedException.
            if (!IsSimpleService(serviceID))
            {
                _logger.Info($"SVC-HEALTH: Failing subscribing user {userID} to service {serviceID} health updates.");
                throw new NotSupportedException($"Service {serviceID} is not supported for health updates.");
            }

            // Each call creates a fresh subscription with a new ID, so subscribing twice to the
            // same service stores two rows.
            var subscription = FragmentRequest.CreateFragment(_subscriptionClassID, Guid.NewGuid());
            subscription.IsSecured = talnerex.SPS.DataLayer.Security.IsSecured.False;
            subscription["ServiceSubscribed"] = serviceID;
            // Links the subscription to the user's object ID, not the user ID; an unknown user
            // gives Guid.Empty.
            subscription["UsedInTypeSPSUserType"] = GetUserObjectID(userID);
            subscription.Update();

            _logger.Info($"SVC-HEALTH: Subscribing user {userID} to service {serviceID} health updates.");
        }

        /// <summary>
        /// Unsubscribes the user from service health notifications of the provided service.
        /// </summary>
        /// <param name="serviceID">The service ID.</param>
        /// <param name="userID">The user ID.</param>
        public void Unsubscribe(Guid serviceID, Guid userID = default(Guid))
        {
            userID = GetActualUserID(userID);

            if (!IsSimpleService(serviceID))
            {
                _logger.Info($"SVC-HEALTH: Failing unsubscribing user {userID} to service {serviceID} health updates.");
                throw new NotSupportedException($"Service {serviceID} is not supported for health updates.");
            }

            using (new SpsBizLogicSecurityContext())
            {
                // Removes every subscription row of this user for the service, so duplicates from
                // repeated Subscribe calls go too. Deleting when none exist is not treated as an
                // error here.
                _dbProvider.Delete(_subscriptionClassName, $"[Expression-ObjectID] = '{GetUserObjectID(userID)}' AND ServiceSubscribed = '{serviceID}'");
            }

            _logger.Info($"SVC-HEALTH: Unsubscribing user {userID} from service {serviceID} health updates.");
        }

        /// <summary>
        /// Returns the Actual UserID from IPandoraUserProfile and the initial UserId.
        /// </summary>
        /// <param name="userID">User ID</param>
        /// <returns>The provided user ID, or the profile user ID when none is provided or the profile user may not act for another user.</returns>
        private Guid GetActualUserID(Guid userID)
        {
            Guid profileUserID = _userProfile.UserId;
            // Falls back to the profile user when none is given, or when another user is asked for
            // and the profile user is not an admin. An admin may act for any user.
            if (userID == Guid.Empty || profileUserID != userID && !_userProfile.IsAdmin)
            {
                return profileUserID;
            }

            return userID;
        }

        /// <summary>
        /// Gets a value indicating whether the provided service is a simple service.
        /// </summary>
        /// <param name="serviceID">The service ID.</param>
        /// <returns>True if the provided service is a simple service, otherwise false.</returns>
        private bool IsSimpleService(Guid serviceID)
        {
            // An unknown service ID gives Guid.Empty, which then fails the type link check below.
            Guid serviceClassID = _dbProvider
                .GetData(
                    "SPSArticleClassBase",
                    "[Expression-ObjectID] AS ObjectID",
                    $"ID = '{serviceID}'",
                    row => ConvertHelper.ParseGuid(row["ObjectID"], Guid.Empty)
                )
                .FirstOrDefault();

            // The service counts as simple when this link value is not null.
            var typeServiceLink = _dbProvider.GetValue("SPSArticleTypeService", serviceClassID, "RelatedSPSArticleClassBase.UsedInTypeSPSArticleTypeService");
            return typeServiceLink != null;
        }

        /// <summary>
        /// Gets the UserID corresponding ObjectID of the TOClass of user type.
        /// </summary>
        /// <param name="userID">User ID</param>
        /// <returns>The object ID of the user.</returns>
        private Guid GetUserObjectID(Guid userID)
        {
            // Returns Guid.Empty when no user row matches or the ObjectID cannot be parsed as a
            // Guid.
            return _dbProvider
            .GetData(
                "SPSUserClassBase",
                "[Expression-ObjectID] AS ObjectID",
                $"ID = '{userID}'",
                row => ConvertHelper.ParseGuid(row["ObjectID"], Guid.Empty)
            )
            .FirstOrDefault();
        }
    }
}
