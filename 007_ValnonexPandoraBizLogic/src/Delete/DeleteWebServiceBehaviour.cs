/*
 * Delete behaviour for web services that adds no mappers but reports related objects: each
 * PLSLWebServiceOperation row whose Service object ID matches a deleted object. Each match becomes
 * a plain entry that is not blocked, not a fragment, not hidden in the dialog and not skipped, so
 * those operations are deleted along with their service.
 */
using System.Collections.Generic;
using Valnonex.Contracts.Common;
using Valnonex.Contracts.PowerShell;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Common;
using Valnonex.BizLogic.Client;
using Valnonex.BizLogic.Client.CascadeDelete;

namespace Valnonex.Pandora.BizLogic.Delete
{
	public class DeleteWebServiceBehaviour : CommonSolutionBuilderDeletBehavior
	{                
		public DeleteWebServiceBehaviour(IDependencyResolver dependencyResolver)
			: base(dependencyResolver)
		{ }


		public override DeleteObjectRelatedObjectsMapper[] GetRelatedObjectMappers()
		{
			return new DeleteObjectRelatedObjectsMapper[] { };
		}

		public override DeleteObjectInfo[] GetRelatedObjects(ICollection<DeleteObjectInfo> deletedObjects)
		{
			var requests = new List<GetRelatedObjectsInfo>
			{
				new GetRelatedObjectsInfo
				{
					DeletedObjects = deletedObjects,
					TableName = "PLSLWebServiceOperation",
					ObjectIdFilter = "Service.[Expression-ObjectId]",
					CreateDeleteInfoFunc = (typeid, objectId, fragmentId) => 
						new Valnonex.BizLogic.Client.CascadeDelete.DeleteObjectInfo
						{
							Id = objectId,
							TypeId = typeid,
							BlockDelete = false,
							IsFragment = false,
							HideInDialog = false,
							SkipDelete = false,
						},
				}
			};

			return DeleteBehaviourHelper.GetRelatedObjects(requests);
		}
	}
}
