/*
 * When a service connection provider is deleted, collects two kinds of related objects: service
 * connection applications whose Provider reference points at it, and service connections whose
 * ProviderScope reference does. Both queries run in one batch through DeleteBehaviourHelper, and
 * change tracking comes from the base class.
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
    public class DeleteServiceConnectionProviderBehavior : CommonSolutionBuilderDeletBehavior
    {
        public DeleteServiceConnectionProviderBehavior(IDependencyResolver dependencyResolver) : base(dependencyResolver)
        {

        }

        public override DeleteObjectRelatedObjectsMapper[] GetRelatedObjectMappers()
        {
            return new DeleteObjectRelatedObjectsMapper[]
            {
                
            };
        }

        /// <summary>
        /// Both entries build plain DeleteObjectInfo items from the id and type id, ignoring the
        /// fragment id and leaving HideInDialog unset. The two table names differ, so each result
        /// table is matched to its own entry's factory.
        /// </summary>
        public override DeleteObjectInfo[] GetRelatedObjects(ICollection<DeleteObjectInfo> deletedObjects)
        {
            var list = new List<GetRelatedObjectsInfo>
            {
                new GetRelatedObjectsInfo
                {
                    DeletedObjects = deletedObjects,
                    TableName = "PDRServiceConnectionAppClass",
                    ObjectIdFilter = "Provider.[Expression-ObjectId]",
                    CreateDeleteInfoFunc = (typeid, objectId, fragmentId) => new DeleteObjectInfo
                    {
                        Id = objectId,
                        TypeId = typeid
                    }
                },
                new GetRelatedObjectsInfo
                {
                    DeletedObjects = deletedObjects,
                    TableName = "PDRServiceConnectionClass",
                    ObjectIdFilter = "ProviderScope.[Expression-ObjectId]",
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
