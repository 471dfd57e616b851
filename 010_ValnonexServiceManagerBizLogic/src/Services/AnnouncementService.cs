/*
 * Copies an announcement together with its cultures and its org-unit, user and role links, inside
 * one transaction. Activity links stay with the source only. The two records then trade
 * CreatedDate and ObjectID values, so the copy takes over the original date and ObjectID while the
 * source gets the current time. CopyRelations copies reference lists between any two objects for a
 * given fragment.
 */
using System;
using Valnonex.DataLayer.Persistence;
using Valnonex.ServiceManager.Contracts;
using talnerex.ServiceManager.Common.DataContracts;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Transaction;

namespace Valnonex.ServiceManager.BizLogic.Services
{
	public class AnnouncementService : IAnnouncementService
	{
		private const string _announcementBaseFragment = "SVMAnnouncementClassBase";

	    private const string _createdDate = "CreatedDate";
		private const string _objectID = "ObjectID";
	    private const string _activities = "Activities";

		public void Copy(Guid sourceObjectID)
		{
            using (new BizLogicSecurityContext())
				using (var scope = new SPSTransactionScope())
				{
				    var request = new ObjectRequest(SVMConst.AnnouncementTypeId, sourceObjectID)
				    {
				        GetAllCultures = true
				    };

				    var source = ObjectBroker.GetObject(request);

					// The copy keeps its own reference to the base fragment, so later field
					// changes on targetAnnouncementBase affect the copy only.
					var target = source.CreateCopy(true);

					var sourceAnnouncementBase = source[_announcementBaseFragment];
					var targetAnnouncementBase = target[_announcementBaseFragment];

					var relations = new[] { "OrgUnits", "Users", "Roles", _activities };

				    CopyRelations(source, target, _announcementBaseFragment, relations);

					// Cleared so that the copy's first save does not carry the source's ObjectID.
					targetAnnouncementBase[_objectID] = DBNull.Value;

                    // Activities stay with the source: they were copied above and are then removed
                    // from the copy.
                    target.Related[_announcementBaseFragment, _activities].ClearRefs();
				    // The copy keeps the original creation date, and the source is stamped with
				    // the current UTC time.
				    targetAnnouncementBase[_createdDate] = sourceAnnouncementBase[_createdDate];
				    sourceAnnouncementBase[_createdDate] = DateTime.UtcNow;


                    // Both objects are saved once before the swap, so the swap uses the ObjectID
                    // values they hold after saving.
                    target.Update();
				    source.Update();

				    (targetAnnouncementBase[_objectID], sourceAnnouncementBase[_objectID]) = (sourceAnnouncementBase[_objectID], targetAnnouncementBase[_objectID]);

                    // This second save writes the swapped ObjectIDs: the copy now holds the
                    // source's original ObjectID.
                    target.Update();
				    source.Update();

					scope.Complete();
				}
		}

	    /// <summary>
	    /// For each relation name, adds every reference held by the source to the same relation on
	    /// the target. References the target already has are kept.
	    /// </summary>
	    internal static void CopyRelations(SPSObject source, SPSObject target, string fragment, string[] relations)
	    {
	        foreach (var relation in relations)
	        {
	            var refIds = source.Related[fragment, relation].GetRef();

	            foreach (var refId in refIds)
	            {
	                target.Related[fragment, relation].AddRef(refId);
	            }
	        }
	    }
	}
}
