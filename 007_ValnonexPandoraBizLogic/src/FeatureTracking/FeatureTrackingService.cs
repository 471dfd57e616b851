/*
 * Writes and deletes feature-usage records in the DWPFeatureTracking table. Create builds an
 * object of the tracking type with a fresh ID and fills its row from FeatureTrackingData and the
 * resolved user. It then saves the object. Delete removes rows by ID through the database
 * provider.
 */
using Valnonex.Contracts.Common.Security;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.FeatureTracking;
using Valnonex.Persistence.Contracts;
using System;
using System.Data;
using talnerex.SPS.DataLayer;

namespace Valnonex.Pandora.BizLogic.FeatureTracking
{
    public class FeatureTrackingService : IFeatureTrackingService
    {
        private static readonly Guid FeatureTrackingTypeId = new Guid("97d005cd-ae40-f011-a5be-e3f01274529b");
        /// <summary>
        /// Written as the user ID, with the name System, when the current profile's user ID is
        /// empty.
        /// </summary>
        private static readonly Guid SystemUserId = new Guid("331c52c5-a620-ea11-57a2-305a3a7f938c");
        private readonly IDbProvider _dbProvider;
        private readonly IPandoraUserProfile _userProfile;
        private readonly IUserService _userService;

        public FeatureTrackingService(IDbProvider dbProvider, IPandoraUserProfile userProfile, IUserService userService)
        {
            _dbProvider = dbProvider;
            _userProfile = userProfile;
            _userService = userService;
        }

        public Guid Create(FeatureTrackingData data)
        {
            SPSObject obj = ObjectBroker.CreateObject(FeatureTrackingTypeId, Guid.NewGuid());
            DataRow dataRow = obj["DWPFeatureTracking"];

            var userId = Guid.Empty;
            var userName = "";

            // An explicit, non-empty UserId is looked up through the user service; unless exactly
            // one user comes back, the record keeps Guid.Empty and an empty name.
            if (data.UserId != null && data.UserId != Guid.Empty)
            {
                var users = _userService.GetUsers(string.Format("ID = '{0}'", data.UserId.Value));

                if (users != null && users.Length == 1)
                {
                    var user = users[0];
                    userId = user.UserId;
                    userName = user.UserName;
                }
            }
            else
            {
                // With no explicit user, the current profile's user and participant name are used,
                // or SystemUserId and "System" when the profile ID is empty.
                userId = _userProfile.UserId == Guid.Empty ? SystemUserId : _userProfile.UserId;
                userName = _userProfile.UserId == Guid.Empty ? "System" : _userProfile.ParticipantName;
            }
            dataRow["Created"] = DateTime.UtcNow;
            dataRow["UserId"] = userId;
            dataRow["UserName"] = userName;
            dataRow["Feature"] = data.Feature; 
            dataRow["UseCase"] = data.UseCase;
            // Optional values that are null are stored as DBNull, so the column stays null.
            dataRow["Application"] = (data.Application == null) ? (object)DBNull.Value : data.Application;
            dataRow["ObjectId"] = (data.ObjectId == null) ? (object)DBNull.Value : data.ObjectId;
            // Related object IDs are joined with commas, so two IDs become "a,b"; a null or empty
            // array stores DBNull.
            dataRow["RelatedObjects"] = (data.RelatedObjects == null || data.RelatedObjects.Length <= 0) ? (object)DBNull.Value : string.Join(",", data.RelatedObjects);

            // Nothing is saved until Update runs; the ID returned is the one generated when the
            // object was created.
            obj.Update();
            return obj.ID;
        }

        public void Delete(Guid id)
        {
            // Deletes by a filter on ID, which matches the row Create wrote under the ID it
            // returned.
            _dbProvider.Delete("DWPFeatureTracking", $"ID = '{id}' ");
        }
    }
}
