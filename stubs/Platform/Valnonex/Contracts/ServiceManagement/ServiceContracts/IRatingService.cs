// Stand-in for the application platform: the ratings contract the legacy service manager engine implements.
using System;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using Valnonex.Contracts.ServiceManagement.DataContracts;

namespace Valnonex.Contracts.ServiceManagement.ServiceContracts
{
    public interface IRatingService
    {
        RatingSummaryInfo Rate(RatingInfo ratingInfo);
        RatingSummaryInfo Rate(string entityType, Guid entityId, Int32 rate, string comments);
        void SetRatingAbandoned(Guid objectId);
        bool IsRated(Guid objectId);
    }
}
