// Stand-in for the legacy service manager engine of the platform: ratings, kept in the table Rating (made on first use).
using System;
using System.Collections.Generic;
using System.Data;
using Stubs.Data;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using Valnonex.Contracts.ServiceManagement.DataContracts;
using Valnonex.Contracts.ServiceManagement.ServiceContracts;

namespace talnerex.ServiceManager.BizLogic.Services
{
    /// <summary>
    /// Rating(ID, EntityType, EntityID, Rate, Comments, Abandoned, CreatedDate): one row per rating; an abandoned
    /// rating is a row with Abandoned = 1 and no rate.
    /// </summary>
    public class RatingService : IRatingService
    {
        public RatingSummaryInfo Rate(RatingInfo ratingInfo)
        {
            if (ratingInfo == null) throw new ArgumentNullException(nameof(ratingInfo));
            return Rate(ratingInfo.EntityType, ratingInfo.EntityId, ratingInfo.Rate, ratingInfo.Comments);
        }

        public RatingSummaryInfo Rate(string entityType, Guid entityId, int rate, string comments)
        {
            if (rate < 1 || rate > 5) throw new ArgumentOutOfRangeException(nameof(rate), "A rating is 1 to 5.");
            Insert(entityType, entityId, rate, comments, false);
            DataRow row = SqlDb.Query("SELECT AVG(Rate) AS Average, COUNT(*) AS Count FROM Rating WHERE EntityID = @id AND Abandoned = 0",
                new Dictionary<string, object> { { "@id", entityId } }).Rows[0];
            return new RatingSummaryInfo { Average = Convert.ToDouble(row["Average"]), Count = Convert.ToInt32(row["Count"]) };
        }

        public void SetRatingAbandoned(Guid objectId) => Insert(null, objectId, null, null, true);

        public bool IsRated(Guid objectId)
        {
            Create();
            return Convert.ToInt32(SqlDb.Scalar("SELECT COUNT(*) FROM Rating WHERE EntityID = @id", new Dictionary<string, object> { { "@id", objectId } })) > 0;
        }

        private static void Insert(string entityType, Guid entityId, int? rate, string comments, bool abandoned)
        {
            Create();
            SqlDb.Execute("INSERT INTO Rating (ID, EntityType, EntityID, Rate, Comments, Abandoned, CreatedDate) VALUES (@id, @type, @entity, @rate, @comments, @abandoned, @date)",
                new Dictionary<string, object>
                {
                    { "@id", Guid.NewGuid() }, { "@type", entityType }, { "@entity", entityId }, { "@rate", rate }, { "@comments", comments },
                    { "@abandoned", abandoned }, { "@date", DateTime.UtcNow }
                });
        }

        private static void Create() =>
            SqlDb.Execute("CREATE TABLE IF NOT EXISTS Rating (ID UNIQUEIDENTIFIER COLLATE NOCASE PRIMARY KEY, EntityType TEXT, EntityID UNIQUEIDENTIFIER COLLATE NOCASE, "
                + "Rate INT, Comments TEXT, Abandoned BIT, CreatedDate DATETIME)", null);
    }
}
