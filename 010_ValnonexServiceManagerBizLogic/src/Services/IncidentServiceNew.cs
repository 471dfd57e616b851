/*
 * Implements the incident service contract mostly by forwarding each call to an inner incident
 * service that it builds itself, and adds behaviour in two places: Withdraw also records a
 * feature-tracking entry, and Transmute can also update the user's stored favorite view. Four
 * methods (GetStatus, the parameterless GetQuickCalls and the two asset-ID lookups) skip the inner
 * service and query the database provider directly, each inside a UI transaction. The only state
 * is the injected collaborators and the single inner instance that all forwarding methods share.
 */
using System;
using System.Data;
using System.Linq;
using Valnonex.Common;
using Valnonex.Contracts.Common.Security;
using Valnonex.Contracts.ServiceManagement.DataContracts;
using Valnonex.Contracts.ServiceManagement.ServiceContracts;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.FeatureTracking;
using Valnonex.Pandora.Contracts.UserStorage;
using Valnonex.Persistence.Contracts;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;

namespace Valnonex.ServiceManager.BizLogic.Services
{
    public class IncidentServiceNew : IIncidentService
    {
        private readonly IIncidentService _incidentService;

        private readonly IDbProvider _dbProvider;

        private readonly IDependencyResolver _dependencyResolver;

        private readonly IFeatureTrackingService _selfResolutionStatisticsService;

        public IncidentServiceNew(IDbProvider dbProvider, IDependencyResolver dependencyResolver, IFeatureTrackingService selfResolutionStatisticsService)
        {
            _dbProvider = dbProvider;
            _dependencyResolver = dependencyResolver;
            _selfResolutionStatisticsService = selfResolutionStatisticsService;
            // The inner service is constructed here rather than injected, so all forwarding calls
            // on this object share this one instance.
            _incidentService = new talnerex.ServiceManager.BizLogic.Services.IncidentService();
        }

        public void Accept(AcceptIncidentsInfo acceptInfo)
        {
            _incidentService.Accept(acceptInfo);
        }

        public void ReturnToRole(Guid objectId, string comments)
        {
            _incidentService.ReturnToRole(objectId, comments);
        }

        public void Pause(PauseIncidentsInfo pauseInfo)
        {
            _incidentService.Pause(pauseInfo);
        }

        public void Close(CloseIncidentInfo info)
        {
            _incidentService.Close(info);
        }

        public Guid Create(IncidentTicketInfo info)
        {
           return _incidentService.Create(info);
        }

        public void Rate(RatingInfo info)
        {
            _incidentService.Rate(info);
        }

        public void Reopen(ReopenTicketCommonInfo info)
        {
            _incidentService.Reopen(info);
        }

        public void Withdraw(WithdrawInfo info)
        {
            _incidentService.Withdraw(info);

            // The tracking entry is written only after the inner Withdraw returns; if that call
            // throws, nothing is recorded.
            _selfResolutionStatisticsService.Create(new FeatureTrackingData
            {
                Application = "SelfServicePortal",
                Feature = FeatureType.None,
                UseCase = FeatureTrackingUseCase.Withdrawn,
                ObjectId = info.ObjectId,
            });
        }

        public void Transmute(TransmutationInfo info)
        {
            _incidentService.Transmute(info);
            // When set, ObjectIds must hold at least one element, because only index 0 is used as
            // the view's Id.
            if (info.UpdateFavoriteView)
            {
                // The display name is "Incident" only for the exact type name
                // "SPSActivityTypeIncident"; any other target type, including null, gets "Service
                // Request".
                var viewInfo = new PersonalizedViewInfo
                {
                    Id = info.ObjectIds[0],
                    EntityType = info.TargetTypeName,
                    EntityDisplayName =
                        info.TargetTypeName == "SPSActivityTypeIncident" ? "Incident" : "Service Request"
                };
                // The user storage service is resolved on each call rather than held in a field.
                var userStorageService = _dependencyResolver.Get<IUserStorageService>();
                userStorageService.UpdateView(viewInfo);
            }

        }

        public void AddComment(CommentInfo commentInfo)
        {
            _incidentService.AddComment(commentInfo);
        }

        public void Edit(EditIncidentsInfo editInfo)
        {
            _incidentService.Edit(editInfo);
        }

        public void Forward(ForwardIncidentsInfo forwardInfo)
        {
            _incidentService.Forward(forwardInfo);
        }

        public void Merge(MergeIncidentsInfo mergeInfo)
        {
            _incidentService.Merge(mergeInfo);
        }

        public void TrackWorkingTime(TrackTimeIncidentsInfo trackTimeInfo)
        {
            _incidentService.TrackWorkingTime(trackTimeInfo);
        }

        public void Update(UpdateIncidentInfo updateInfo)
        {
            _incidentService.Update(updateInfo);
        }

        public void Update(TicketTransmutationInfo updateInfo, bool skipRaiseCoRuEvent)
        {
            _incidentService.Update(updateInfo, skipRaiseCoRuEvent);
        }

        public IncidentTicketDetailsInfo[] GetIncidentsForMobile(GetIncidentsInfo getIncidentsInfo)
        {
            return _incidentService.GetIncidentsForMobile(getIncidentsInfo);
        }

        public QuickCallInfo[] GetQuickCalls(GetQuickCallsInfo info)
        {
            return _incidentService.GetQuickCalls(info);
        }

        public string GetUserQuickCallsAudienceWhereExpression(Guid userId)
        {
            return _incidentService.GetUserQuickCallsAudienceWhereExpression(userId);
        }

        public bool IsAlreadyMerged(Guid[] ids)
        {
            return _incidentService.IsAlreadyMerged(ids);
        }

        /// <summary>
        /// Returns -1 in three cases: no matching row, a row whose State is null, or any exception
        /// from the query. Callers therefore cannot tell a missing incident from a failed read.
        /// </summary>
        public int GetStatus(Guid incidentId)
        {
            try
            {
                // State is aliased to Status so the row mapper can read it by that name;
                // FirstOrDefault yields null for an empty result, which ?? then turns into -1.
                return _dbProvider.RunInUiTransaction(() => _dbProvider.GetData<int?>("SPSActivityClassIncident",
                        "T(SPSCommonClassBase).State AS Status",
                        $"ID = '{incidentId}'",
                        row => row.Field<int?>("Status"))
                    .FirstOrDefault() ?? -1);
            }
            catch
            {
                return -1;
            }
        }

        public Guid[] GetQuickCalls()
        {
            var userProfile = _dependencyResolver.Get<IPandoraUserProfile>();
            // The filter comes from GetUserQuickCallsAudienceWhereExpression, which forwards to
            // the inner service, using the current user's ID taken by casting the resolved profile
            // to IUserOwnership.
            var data = _dbProvider.RunInUiTransaction(() => _dbProvider.GetData("SPSQuickCallClassBase",
                "ID",
                GetUserQuickCallsAudienceWhereExpression(((IUserOwnership)userProfile).UserId),
                row => row.Field<Guid?>("ID")));
            // Rows whose ID maps to null are dropped, so the array holds only real IDs and may be
            // empty.
            return data.Where(id => id.HasValue).Select(id => id.Value).ToArray();
        }

        public string GetEmpirumAssetId(Guid assetId)
        {
            var empirumData = _dbProvider.RunInUiTransaction(() => _dbProvider.GetData("SPSInventoryClassBase", "EmpirumClientID",
                $"[Expression-ObjectID] = '{assetId}'"));
            // With no row the result is an empty string. Otherwise only the first row is read and
            // its value is parsed as an integer with -1 as the fallback, so the result is the
            // decimal text, for example "42" or "-1".
            return empirumData.Rows.Count == 0 ? string.Empty : ConvertHelper.ParseInt(empirumData.Rows[0]["EmpirumClientID"], -1).ToString();
        }

        public string GetSilverbackAssetId(Guid assetId)
        {
            var silverbackAssetData = _dbProvider.RunInUiTransaction(() => _dbProvider.GetData("SPSAssetClassMobile", "MDMSilverbackDeviceID",
                $"[Expression-ObjectID] = '{assetId}'"));
            // With no row the result is an empty string, and only the first row's device ID is
            // used. The same empty-string fallback is passed to ParseString for the value itself.
            return silverbackAssetData.Rows.Count == 0 ? string.Empty : ConvertHelper.ParseString(silverbackAssetData.Rows[0]["MDMSilverbackDeviceID"], string.Empty);
        }
    }
}
