/*
 * Captures display strings for objects about to be deleted and, after the delete, reports each
 * deleted object to every change observer along with that string, so derived delete behaviors get
 * change tracking just by inheriting. BeforeDelete fills the instance field _allDisplayStrings
 * only while a solution-builder change session is open, and AfterDelete reads it back through
 * GetDisplayString, so both hooks must run on the same instance and in that order.
 * DeleteBehaviourHelper turns a list of table-and-filter descriptions into one batched fragment
 * load and maps the returned rows into DeleteObjectInfo entries for cascade deletion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.BizLogic.Client.CascadeDelete;
using Valnonex.Common;
using Valnonex.Hosting.Contracts;
using Valnonex.Hosting.Contracts.DependencyHandling;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Pandora.Persistence.Contracts.ChangeSession;
using Valnonex.Persistence.Contracts;
using talnerex.SPS.DataLayer;

namespace Valnonex.Pandora.BizLogic.Delete
{
    public abstract class CommonSolutionBuilderDeletBehavior : SchemaTypeDeleteBehavior
    {
        /// <summary>
        /// Keyed by object id and holds strings for both the deleted and the related objects; when
        /// an id is in both lists, the related object's string wins. It is assigned only in
        /// BeforeDelete.
        /// </summary>
        private Dictionary<Guid, string> _allDisplayStrings;

        protected CommonSolutionBuilderDeletBehavior(IDependencyResolver dependencyResolver)
        {
            DependencyResolver = dependencyResolver;
        }

        protected IDependencyResolver DependencyResolver { get; }

        /// <summary>
        /// The dependency resolver is asked again on each access, so the loops in AfterDelete
        /// resolve it once per object.
        /// </summary>
        protected ISolutionBuilderChangeObserverFabric SolutionBuilderChangeObserverFabric
        {
            get { return DependencyResolver.Get<ISolutionBuilderChangeObserverFabric>(); }
        }

        public override void BeforeDelete(DeleteObjectsOperationExecutionContext executionContext)
        {
            base.BeforeDelete(executionContext);

            var changeSession = DependencyResolver.Get<ISolutionBuilderChangeSession>();
            // Without an open session nothing is looked up and the field is not reassigned here.
            if (changeSession.IsSessionOpened())
            {
                var changeSessionRepository = DependencyResolver.Get<ISolutionBuilderChangeSessionRepository>();
                var schemaService = DependencyResolver.Get<ISchemaService>();

                // Starts empty so that the merge below still works when DeleteObjects is null.
                _allDisplayStrings = new Dictionary<Guid, string>();

                if (executionContext.DeleteObjects != null)
                {
                    // A single repository call covers the whole batch; each object is described by
                    // its id and the schema type name resolved from its TypeId.
                    _allDisplayStrings = changeSessionRepository.GetObjectsDisplayStrings(
                        executionContext.DeleteObjects.Select(item => new SolutionBuilderObjectChange
                        {
                            Id = item.Id,
                            SchemaName = schemaService.GetTypeNameById(item.TypeId)
                        }).ToArray());
                }

                if (executionContext.RelatedObjects != null)
                {
                    var relatedDisplayStrings = changeSessionRepository.GetObjectsDisplayStrings(
                        executionContext.RelatedObjects.Select(item => new SolutionBuilderObjectChange
                        {
                            Id = item.Id,
                            SchemaName = schemaService.GetTypeNameById(item.TypeId)
                        }).ToArray());

                    foreach (var displayString in relatedDisplayStrings)
                    {
                        // Uses indexer assignment rather than Add, so an id already present from
                        // DeleteObjects is overwritten instead of throwing.
                        _allDisplayStrings[displayString.Key] = displayString.Value;
                    }
                }
            }
        }

        public override void AfterDelete(DeleteObjectsOperationExecutionContext executionContext)
        {
            var schemaService = DependencyResolver.Get<ISchemaService>();

            if (executionContext.RelatedObjects != null)
            {
                // Related objects are reported before the directly deleted ones; each observer
                // gets the id, the schema type name and the cached display string.
                foreach (var relatedObjectInfo in executionContext.RelatedObjects)
                {
                    SolutionBuilderChangeObserverFabric.ForEach(o => o.DeleteObject(relatedObjectInfo.Id,
                        schemaService.GetTypeNameById(relatedObjectInfo.TypeId),
                        GetDisplayString(relatedObjectInfo.Id)));
                }
            }

            if (executionContext.DeleteObjects != null)
            {
                foreach (var deleteObjectInfo in executionContext.DeleteObjects)
                {
                    SolutionBuilderChangeObserverFabric.ForEach(o => o.DeleteObject(deleteObjectInfo.Id,
                        schemaService.GetTypeNameById(deleteObjectInfo.TypeId),
                        GetDisplayString(deleteObjectInfo.Id)));
                }
            }

            base.AfterDelete(executionContext);
        }

        private string GetDisplayString(Guid objectId)
        {
            // Returns null when BeforeDelete never filled the field or never looked up this id, so
            // observers must accept a null display string.
            if (_allDisplayStrings == null || !_allDisplayStrings.ContainsKey(objectId))
            {
                return null;
            }

            return _allDisplayStrings[objectId];
        }
    }

    public static class DeleteBehaviourHelper
    {
        /// <summary>
        /// Returns an empty array for a null or empty list. For each entry it selects ID and ObjId
        /// from that entry's table, keeping rows whose ObjectIdFilter path matches a deleted id,
        /// then loads all the requests together.
        /// </summary>
        internal static DeleteObjectInfo[] GetRelatedObjects(List<GetRelatedObjectsInfo> getRelatedInfoList)
        {
            var objects = new List<DeleteObjectInfo>();

            const string idAlias = "ID";
            const string objIdAlias = "ObjId";
            const string typeIdColumn = "Expression-TypeID";

            if (getRelatedInfoList != null && getRelatedInfoList.Count > 0)
            {
                FragmentRequestList list = new FragmentRequestList();
                foreach (var getRelatedObjectsInfo in getRelatedInfoList)
                {
                    // The IN condition compares the entry's ObjectIdFilter path, for example
                    // "Widget.[Expression-ObjectId]", with the ids of that entry's DeletedObjects.
                    string objIdFilter = AsqlHelper.BuildInCondition(
                        getRelatedObjectsInfo.ObjectIdFilter,getRelatedObjectsInfo.DeletedObjects.Select(d=>d.Id));

                    FragmentRequestBase req = new FragmentRequestBase(getRelatedObjectsInfo.TableName, ColumnSelectOption.Specified,
                        $@"[id] as {idAlias}, [expression-objectid] as {objIdAlias}")
                    {
                        Where = objIdFilter
                    };

                    list.Add(req);
                }

                if (list.Count > 0)
                {
                    list.Load();

                    foreach (System.Data.DataTable table in list.ListDataSet.Tables)
                    {
                        // Picks the factory by matching table names without regard to case. First
                        // throws if no entry matches, and if two entries share a table name, only
                        // the first entry's factory is used.
                        var createDelInfoFunc =
                            getRelatedInfoList.First(gr =>
                                string.Compare(gr.TableName, table.TableName, StringComparison.CurrentCultureIgnoreCase) == 0)
                                .CreateDeleteInfoFunc;

                        // Tables without the Expression-TypeID column add nothing to the result.
                        if (table.Columns.Contains(typeIdColumn))
                        {
                            // The chained anonymous types read three Guids from each row and pass
                            // them to the factory in this order: type id, related object id, then
                            // the ObjId value as the fragment id.
                            objects.AddRange(
                                table.Rows.Cast<System.Data.DataRow>().Select(dataRow => new
                                {
                                    dataRow,
                                    relatedTypedId =
                                        (Guid) dataRow[typeIdColumn]
                                }).Select(a => new
                                {
                                    a,
                                    relatedObjectId = (Guid) a.dataRow[idAlias]
                                }).Select(a => new
                                {
                                    a,
                                    fragmentId = (Guid) a.a.dataRow[objIdAlias]
                                })
                                .Select(
                                    a =>
                                        createDelInfoFunc(a.a.a.relatedTypedId, a.a.relatedObjectId,
                                            a.fragmentId)));
                        }
                    }
                }
            }


            return objects.ToArray();
        }
    }
}
