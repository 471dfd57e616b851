/*
 * When a service connection application is deleted, finds the service connections whose
 * Application reference points at it and returns them as related objects. The lookup is one
 * batched query through DeleteBehaviourHelper, and change tracking comes from the base class.
 */
using System.Collections.Generic;
using Valnonex.BizLogic.Client.CascadeDelete;
using Valnonex.Common;
using Valnonex.Common.Implementation;
using Valnonex.DataLayer.Common;
using Valnonex.DataLayer.Persistence;
using Valnonex.Hosting.Contracts;
using Valnonex.Hosting.Contracts.DependencyHandling;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Pandora.Persistence.Contracts.ChangeSession;
using Valnonex.Persistence.Contracts;
using talnerex.SPS.DataLayer;

namespace Valnonex.Pandora.BizLogic.Delete
{
    public class DeleteServiceConnectionAppBehavior : CommonSolutionBuilderDeletBehavior
    {
        public DeleteServiceConnectionAppBehavior(IDependencyResolver dependencyResolver) : base(dependencyResolver)
        {

        }

        public override DeleteObjectRelatedObjectsMapper[] GetRelatedObjectMappers()
        {
            return new DeleteObjectRelatedObjectsMapper[]
            {
                
            };
        }

        /// <summary>
        /// Each returned entry carries the connection's id and type id. The fragment id is ignored
        /// and HideInDialog is left unset. An empty array results when no row matches.
        /// </summary>
        public override DeleteObjectInfo[] GetRelatedObjects(ICollection<DeleteObjectInfo> deletedObjects)
        {
            var list = new List<GetRelatedObjectsInfo>
            {
                new GetRelatedObjectsInfo
                {
                    DeletedObjects = deletedObjects,
                    TableName = "PDRServiceConnectionClass",
                    ObjectIdFilter = "Application.[Expression-ObjectId]",
                    CreateDeleteInfoFunc = (typeid, objectId, fragmentId) => new DeleteObjectInfo
                    {
                        Id = objectId,
                        TypeId = typeid
                    }
                }
            };
            
            return DeleteBehaviourHelper.GetRelatedObjects(list);
        }
    }
}
