/*
 * Forwards rating operations to an inner rating service that the constructor creates itself, so
 * callers only supply the database provider. Rate and SetRatingAbandoned pass through unchanged.
 * IsRated is the only call that runs inside a UI transaction from that provider.
 */
using Valnonex.Common;
using Valnonex.Contracts.ServiceManagement.DataContracts;
using Valnonex.Contracts.ServiceManagement.ServiceContracts;
using Valnonex.Persistence.Contracts;
using System;
using ReGex = System.Text.RegularExpressions.Regex;
using pelriDor = talnerex.ServiceManager.BizLogic.Services;
using pelriDorContract = talnerex.SPS.Contracts.ServiceManager.DataContracts;

namespace Valnonex.ServiceManager.BizLogic.Services
{
    /// <summary>
    ///     Rating service
    /// </summary>
    public class RatingService : IRatingService
    {
        private readonly IDbProvider _dbProvider;
        /// <summary>
        /// Holds the rating service to which every member of this class forwards; it is set once in
        /// the constructor.
        /// </summary>
        private readonly IRatingService _pelriDorService;

        /// <summary>
        ///     Initializes new instance of <see cref="RatingService" />
        /// </summary>
        public RatingService(IDbProvider dbProvider)
        {
            _dbProvider = dbProvider;
            // The inner service is built here and not injected, so the constructor offers no way
            // to replace it, for example in tests.
            _pelriDorService = new pelriDor.RatingService();
        }

        #region IRatingService
        public RatingSummaryInfo Rate(pelriDorContract.RatingInfo ratingInfo)
        {
            return _pelriDorService.Rate(ratingInfo);
        }

        public RatingSummaryInfo Rate(string entityType, Guid entityId, Int32 rate, string comments)
        {
            return _pelriDorService.Rate(entityType, entityId, rate, comments);
        }

        public void SetRatingAbandoned(Guid objectId)
        {
            _pelriDorService.SetRatingAbandoned(objectId);
        }

        public bool IsRated(Guid objectId)
        {
            // The lambda's result comes back out of RunInUiTransaction, so the check and its
            // return value both happen within that transaction.
            return _dbProvider.RunInUiTransaction(() => _pelriDorService.IsRated(objectId));
        }
        #endregion
    }
}
