/*
 * Lets a cascade delete gather the objects that depend on the deleted objects: change approvals
 * whose Change points at them, activities linked through their configuration-item relation, and
 * the active workflow processes of each deleted object. GetRelatedObjects runs the three lookups
 * and joins their results into one array. The first two lookups query the injected IDbProvider
 * through GetIDs, and the third asks ActivityHelper once per deleted object. No related-object
 * mappers are supplied, so these queries are the only source of related objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.BizLogic.Client.CascadeDelete;
using Valnonex.Common;
using Valnonex.Common.Extensions;
using Valnonex.Persistence.Contracts;
using Valnonex.ServiceRepository.Contracts.Components.Monitoring;
using talnerex.ServiceManager.Common;
using talnerex.ServiceManager.Common.DataContracts;

namespace Valnonex.ServiceManager.BizLogic.Delete
{
    public class DeleteChangeRequest : SchemaTypeDeleteBehavior
    {
        private readonly IDbProvider _dbProvider;

        // wf process type id
        private readonly Guid _wfProcessTypeId = new Guid("3F84DF74-ED0E-E211-3B89-70F1A151AE71");
	
        public DeleteChangeRequest(IDbProvider dbProvider)
        {
            _dbProvider = dbProvider;
        }

        /// <summary>
        /// An empty array means no mapper-based relations; all related objects come from
        /// GetRelatedObjects.
        /// </summary>
        public override DeleteObjectRelatedObjectsMapper[] GetRelatedObjectMappers()
        {
            return new DeleteObjectRelatedObjectsMapper[0];
        }
        /// <summary>
        /// The three sequences are lazy, so no query runs until ToArray. The result lists approvals
        /// first, then tasks, then workflow processes, and the input collection is enumerated once
        /// per lookup.
        /// </summary>
        public override DeleteObjectInfo[] GetRelatedObjects(ICollection<DeleteObjectInfo> deletedObjects)
        {
            return GetRelatedChangeApprovals(deletedObjects).Concat(
                        GetRelatedTasks(deletedObjects)).Concat(
                            GetRelatedWorkflowInstances(deletedObjects)).ToArray();
        }

        private IEnumerable<DeleteObjectInfo> GetRelatedChangeApprovals(IEnumerable<DeleteObjectInfo> deletedObjects)
        {
            // Selects the object ids of change-approval rows whose Change id is in the deleted
            // set. Each id is tagged with the change-approval type id.
            return GetIDs("SVMChangeApprovalClassBase", "[Expression-ObjectID]",
                            "Change.[Expression-ObjectID]", deletedObjects.Select(s => s.Id)).Select(id =>
                            new DeleteObjectInfo
                            {
                                Id = id,
                                TypeId = SVMConst.ChangeApprovalTypeId
                            });
        }

        private IEnumerable<DeleteObjectInfo> GetRelatedTasks(IEnumerable<DeleteObjectInfo> deletedObjects)
        {
            // Returns the IDs of SPSActivityTypeBase rows whose related activity's configuration
            // items include any deleted id. They are typed as tasks.
            return GetIDs("SPSActivityTypeBase", "ID", "RelatedSPSActivityClassBase.ConfigurationItems[UsedInType]",
                    deletedObjects.Select(s => s.Id)).Select(id => new DeleteObjectInfo
                    {
                        Id = id,
                        TypeId = SVMConst.TaskTypeId
                    });
        }

        private IEnumerable<DeleteObjectInfo> GetRelatedWorkflowInstances(IEnumerable<DeleteObjectInfo> deletedObjects)
        {
            // Yields one entry per active process of each deleted object, typed with the workflow
            // process type id; an object with no active process adds nothing.
            return
                deletedObjects.SelectMany(
                    obj => ActivityHelper.GetTicketActiveProcesses(obj.Id)).Select(process => new DeleteObjectInfo
                    {
                        Id = process.ProcessId,
                        TypeId = _wfProcessTypeId
                    });
        }

        /// <summary>
        /// Aliasing the selected column as ColumnName lets the one row reader serve every caller.
        /// For example, "ID AS ColumnName" and "[Expression-ObjectID] AS ColumnName" are both read
        /// as the Guid field ColumnName.
        /// </summary>
        private IEnumerable<Guid> GetIDs(string className, string column, string whereColumn, IEnumerable<Guid> whereIds)
        {
            return _dbProvider.GetData(className,
                    column + " AS ColumnName",
                    AsqlHelper.BuildInCondition(whereColumn, whereIds), row => row.GetField<Guid>("ColumnName"));
        }
    }
}
