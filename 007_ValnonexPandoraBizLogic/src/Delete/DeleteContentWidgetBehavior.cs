/*
 * Finds objects that reference a content widget being deleted and returns them as related objects,
 * so they are removed together with it. The five table queries are described in one list and run
 * as a single batch by DeleteBehaviourHelper.GetRelatedObjects. Display-string capture and
 * observer notification come from the base class.
 */
using System.Collections.Generic;
using Valnonex.BizLogic.Client.CascadeDelete;
using Valnonex.DataLayer.Common;
using Valnonex.Hosting.Contracts;
using Valnonex.Hosting.Contracts.DependencyHandling;
using talnerex.SPS.DataLayer;

namespace Valnonex.Pandora.BizLogic.Delete
{
    public class DeleteContentWidgetBehavior : CommonSolutionBuilderDeletBehavior
    {
        public DeleteContentWidgetBehavior(IDependencyResolver dependencyResolver) : base(dependencyResolver)
        {

        }

        /// <summary>
        /// No mappers are defined; related objects come only from the GetRelatedObjects override
        /// below.
        /// </summary>
        public override DeleteObjectRelatedObjectsMapper[] GetRelatedObjectMappers()
        {
            return new DeleteObjectRelatedObjectsMapper[]
            {
                
            };
        }

        /// <summary>
        /// Each entry pairs a table with the reference path that is matched against the deleted
        /// ids. Every factory ignores its third argument, the fragment id.
        /// </summary>
        public override DeleteObjectInfo[] GetRelatedObjects(ICollection<DeleteObjectInfo> deletedObjects)
        {
            List<GetRelatedObjectsInfo> list = new List<GetRelatedObjectsInfo>
            {
                new GetRelatedObjectsInfo
                {
                    // The two template entries set HideInDialog to true, while the action, widget
                    // class list and data query filter entries leave it unset. The template view
                    // is matched through the two-step path Template.ContentWidget, not through a
                    // direct widget reference.
                    DeletedObjects = deletedObjects,
                    TableName = "PDRContentWidgetTemplateClassBase",
                    ObjectIdFilter =
                        "ContentWidget.[Expression-ObjectId]",
                    CreateDeleteInfoFunc = (typeid, objectId, _) => new DeleteObjectInfo
                    {
                        Id = objectId,
                        TypeId = typeid,
                        HideInDialog = true
                    }
                },
                new GetRelatedObjectsInfo
                {
                    DeletedObjects = deletedObjects,
                    TableName = "PDRContentWidgetTemplateView",
                    ObjectIdFilter =
                        "Template.ContentWidget.[Expression-ObjectId]",
                    CreateDeleteInfoFunc = (typeid, objectId, _) => new DeleteObjectInfo
                    {
                        Id = objectId,
                        TypeId = typeid,
                        HideInDialog = true
                    },
                },
                new GetRelatedObjectsInfo
                {
                    DeletedObjects = deletedObjects,
                    TableName = "PDRActionClassBase", //widget is stored in widget action
                    ObjectIdFilter =
                        "Widget.[Expression-ObjectId]",
                    CreateDeleteInfoFunc = (typeId, objectId, _) => new DeleteObjectInfo
                    {
                        Id = objectId,
                        TypeId = typeId,
                    }
                },
                new GetRelatedObjectsInfo
                {
                    DeletedObjects = deletedObjects,
                    TableName = "PDRContentWidgetClassList", //widget is stored in widget to add 
                    ObjectIdFilter =
                            "EditWidget.[Expression-ObjectId]",
                    CreateDeleteInfoFunc = (typeId, objectId, _) => new DeleteObjectInfo
                    {
                        Id = objectId,
                        TypeId = typeId,
                    }
                },
                new GetRelatedObjectsInfo
                {
                    DeletedObjects = deletedObjects,
                    TableName = "PDRDataQueryFilterClassBase", //default filter of dataset view
                    ObjectIdFilter =
                            "DatasetView.[Expression-ObjectId]",
                    CreateDeleteInfoFunc = (typeId, objectId, _) => new DeleteObjectInfo
                    {
                        Id = objectId,
                        TypeId = typeId,
                    }
                },
            };


            // All five entries share the same deletedObjects collection, so every query filters on
            // the same ids.
            return DeleteBehaviourHelper.GetRelatedObjects(list);
        }
    }
}
