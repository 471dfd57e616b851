/*
 * Handles deletion of data queries in two ways. It returns the content widget class list rows that
 * reference a deleted query as related objects. Before the delete, it also promotes a surviving
 * query to default when its schema class would otherwise be left with none. The promotion runs
 * before base.BeforeDelete, so the base class captures display strings after the IsDefault update.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valnonex.BizLogic.Client.CascadeDelete;
using Valnonex.Common;
using Valnonex.Hosting.Contracts;
using Valnonex.Hosting.Contracts.DependencyHandling;
using Valnonex.Pandora.Persistence.Contracts.ChangeSession;
using Valnonex.Persistence.Contracts;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Command;

namespace Valnonex.Pandora.BizLogic.Delete
{
    public class DeleteDataQueryBehavior : CommonSolutionBuilderDeletBehavior
    {
        public DeleteDataQueryBehavior(IDependencyResolver dependencyResolver) : base(dependencyResolver)
        {
        }

        public override DeleteObjectRelatedObjectsMapper[] GetRelatedObjectMappers()
        {
            return new DeleteObjectRelatedObjectsMapper[] { };
        }

        /// <summary>
        /// Uses one entry: PDRContentWidgetClassList rows whose DataQuery path points at a deleted
        /// object. The fragment id is ignored.
        /// </summary>
        public override DeleteObjectInfo[] GetRelatedObjects(ICollection<DeleteObjectInfo> deletedObjects)
        {
            return DeleteBehaviourHelper.GetRelatedObjects(new List<GetRelatedObjectsInfo>(1)
            {
                new GetRelatedObjectsInfo
                {
                    DeletedObjects = deletedObjects,
                    TableName = "PDRContentWidgetClassList",
                    ObjectIdFilter =
                            "DataQuery.[Expression-ObjectId]",
                    CreateDeleteInfoFunc = (typeId, objectId, _) => new DeleteObjectInfo
                    {
                        Id = objectId,
                        TypeId = typeId,
                    }
                },
            });
        }

        public override void BeforeDelete(DeleteObjectsOperationExecutionContext executionContext)
        {
            var deleteObjects = executionContext.DeleteObjects;
            if (deleteObjects != null && deleteObjects.Count > 0)
            {
                // Only objects of type PDRDataQueryType count here; other deleted objects play no
                // part in the default promotion.
                var deletingDataQueryIds = deleteObjects
                    .Where(o => o.TypeId.Equals(SPSDataEngineSchemaReader.TypeGetIDFromName("PDRDataQueryType")))
                    .Select(o => o.Id)
                    .ToList();

                // Loads the surviving queries, meaning rows whose SchemaClassName is shared with
                // one of the deleted queries, with the deleted queries themselves excluded.
                DataTable dataSet = FragmentRequestBase
                    .SimpleLoad(SPSDataEngineSchemaReader.ClassGetIDFromName("PDRDataQueryClassBase"),
                        "ID, [Expression-ObjectID] As ObjId, Name, IsDefault, SchemaClassName",
                        "SchemaClassName in SubQuery(PDRDataQueryClassBase as bs, bs.SchemaClassName, bs." + AsqlHelper.BuildInCondition("[Expression-ObjectID]", deletingDataQueryIds) + ") and " + AsqlHelper.BuildInCondition("[Expression-ObjectID] NOT", deletingDataQueryIds)
                    );
                if (dataSet.Rows.Count > 0)
                {
                    const bool defaultValue = false;
                    List<Guid> needNewDefaultIds = new List<Guid>();
                    // Each distinct schema class name is checked on its own.
                    var typeNames = dataSet.Rows.OfType<DataRow>().Select(row => (string) row["SchemaClassName"]).Distinct().ToList();
                    foreach (string schemaName in typeNames)
                    {
                        var sameTypedQueries = dataSet.Rows.OfType<DataRow>()
                            .Where(row => row.Field<string>("SchemaClassName").Equals(schemaName)).ToList();
                        // IsDefault is read as an int and parsed with false as the fallback. For
                        // example, deleting default query Q1 of class X leaves Q2 and Q3, both at
                        // 0, so Q2 is picked as the first row returned for X; if Q3 were already
                        // 1, nothing would be picked for X.
                        if (!sameTypedQueries.Any(row => ConvertHelper.ParseBool((object) row.Field<int>("IsDefault"), defaultValue)))
                        {
                            needNewDefaultIds.Add(sameTypedQueries.First().Field<Guid>("ObjId"));
                        }
                    }

                    if (needNewDefaultIds.Count > 0)
                    {
                        // One update command sets IsDefault to 1 for all picked ids at once.
                        UpdateQueryCommand cmd = new UpdateQueryCommand(SPSDataEngineSchemaReader.ClassGetIDFromName("PDRDataQueryClassBase"), "IsDefault", "1 as IsDefault", AsqlHelper.BuildInCondition("[Expression-ObjectId]", needNewDefaultIds));
                        cmd.Execute();
                    }
                }
            }

            base.BeforeDelete(executionContext);
        }
    }
}
