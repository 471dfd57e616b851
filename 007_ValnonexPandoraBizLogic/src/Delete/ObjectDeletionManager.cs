/*
 * Evaluates and carries out cascading deletes for a set of objects given as object ID to type
 * name. Both EvaluateDeleteObjects and RunDeleteOperationAsync expand the request through a
 * DeleteObjectCollector and compute an order-independent hash of the affected IDs. The evaluation
 * returns that hash to the caller, and the run rejects a request whose nonzero hash no longer
 * matches. Deletions of more than 20 requested objects run as a background process and smaller
 * ones run inline; both then report the deleted IDs to the concurrency tracking service.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Valnonex.Common;
using Valnonex.Contracts.Common;
using talnerex.SPS.DataLayer;
using Valnonex.Hosting.Contracts;
using Valnonex.Persistence.Contracts;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Pandora.Contracts.DeleteEntity;
using Valnonex.BizLogic.Client.CascadeDelete;
using Valnonex.Resources;
using System;
using Valnonex.Pandora.Contracts;

namespace Valnonex.Pandora.BizLogic.Delete
{
	public class ObjectDeletionManager : IObjectDeletionManager
	{
		/// <summary>
		/// Compared with the number of requested IDs, not with the affected objects: 20 requested
		/// IDs run inline, while 21 start a background process.
		/// </summary>
		private const int MaxObjectsCountForSyncDelete = 20;

		private const string OperationNameResourceKey =
			"OperationName";

		private const string OperationStatusDetailsInProgressResourceKey =
			"OperationStatusDetails.InProgress";

	    private readonly IBackgroundProcessManager _processManager;
        private readonly ISchemaService _schemaService;
        private readonly IDependencyResolver _dependencyResolver;
        private readonly IPandoraUserProfile _pandoraUserProfile;
		private readonly IConcurrencyTrackingService _concurrencyTrackingService;

		public ObjectDeletionManager(ISchemaService schemaService, IBackgroundProcessManager processManager, IDependencyResolver dependencyResolver, IPandoraUserProfile pandoraUserProfile, IConcurrencyTrackingService concurrencyTrackingService)
		{
			_schemaService = schemaService;
            _processManager = processManager;
		    _dependencyResolver = dependencyResolver;
			_concurrencyTrackingService = concurrencyTrackingService;
		    _pandoraUserProfile = pandoraUserProfile;
		}

		/// <summary>
		/// When nothing is affected, returns the requested IDs with no related objects. Otherwise
		/// returns all deletable affected IDs split into requested and related groups per type,
		/// along with the per-type behaviour messages.
		/// </summary>
		public DeleteEvaluationResultGroupedByEntity EvaluateDeleteObjects(EvaluateDeleteObjectsRequest evaluateDeleteRequest)
		{
			var objectIds = evaluateDeleteRequest.ObjectReferences.Keys.ToArray();
			int objectHash;

			var allAffectedObjects = CollectAffectedObjects(evaluateDeleteRequest.ObjectReferences, out objectHash);

			if (allAffectedObjects == null || allAffectedObjects.Length == 0)
			return new DeleteEvaluationResultGroupedByEntity
			{
                OperationHash = objectHash,
				ObjectIds = objectIds,
				RelatedObjects = null,
			};

			var messages = new List<string>();
			var msgType = Valnonex.BizLogic.Client.MessageType.None;
		    var deleteBehaviourFac = new SchemaTypeDeleteBehaviorFactory(_dependencyResolver);
            // Groups requested IDs by type name; entries with a blank name are skipped, and types
            // without a delete behaviour add no message.
            foreach (var objectReference in evaluateDeleteRequest.ObjectReferences.GroupBy(o => o.Value, o => o.Key, (key, objs) => new { Type = key, ObjectIds = objs.ToList() }))
			{
                if (string.IsNullOrWhiteSpace(objectReference.Type))
					continue;

				var type = SPSDataEngineSchemaReader.TypeGetIDFromName(objectReference.Type);
                var behavior = deleteBehaviourFac.GetSchemaTypeDeleteBehavior(type);
				var allDependencies = allAffectedObjects.Where(o => objectReference.ObjectIds.Contains(o.Id)).ToArray();

				if (behavior != null)
				{
					messages.Add(behavior.GetMessage(allDependencies));
					// Each behaviour adds its message, but the message type is taken from the
					// first behaviour that returns something other than None.
					if (msgType != Valnonex.BizLogic.Client.MessageType.None)
						continue;
					msgType = behavior.GetMessageType(allDependencies);
				}
			}
			// Skipped and fragment entries are dropped before grouping, so they count neither in
			// ObjectIds nor in either group; related objects also drop those flagged HideInDialog.
			allAffectedObjects = allAffectedObjects.Where(o => !o.SkipDelete && !o.IsFragment).ToArray();
			var allMainDependencies = allAffectedObjects.Where(o => objectIds.Contains(o.Id));
			var allRelatedDependencies = allAffectedObjects.Where(o => !objectIds.Contains(o.Id) && !o.HideInDialog);

			// Builds one entry per type ID from the group's first object, reading the title and
			// main class name from the schema service.
			Func<IGrouping<Guid, DeleteObjectInfo>, DeleteEntityObjectInfoGroupedByEntity> convert = group =>
			{
				var firstObject = group.First();
				var entityTitle = firstObject.IsFragment ? string.Empty : _schemaService.GetEntityTitle(firstObject.TypeId);

				return new DeleteEntityObjectInfoGroupedByEntity
				{
					EntityTypeId = group.Key,
					Entity = entityTitle,
					ObjectIds = group.Select(o => o.Id).ToArray(),
					MainClassName = _schemaService.GetTypeById(firstObject.TypeId).MainClassName
				};
			};

			var result = new DeleteEvaluationResultGroupedByEntity()
			{
                OperationHash = objectHash,
				ObjectIds = allAffectedObjects.Select(o => o.Id).ToArray(),
				MainObjects = 
				    allMainDependencies.GroupBy(g => g.TypeId)
                        .Select(convert).ToArray(),
				RelatedObjects = 
				    allRelatedDependencies.GroupBy(g => g.TypeId)
                        .Select(convert).ToArray(),
				Message = string.Join(Environment.NewLine, messages.Distinct()),
				MessageType = (int)msgType,
			};

			foreach (var o in result.RelatedObjects)
			{
				o.MainClassName = _schemaService.GetTypeById(o.EntityTypeId).MainClassName;
			}
			return result;
		}

		/// <summary>
		/// Removes one object through the generic record repository for its type name, passing the
		/// delete request as behaviour context data; the delete operation uses it as its custom
		/// delete callback.
		/// </summary>
		public void CustomObjectDelete(Guid typeId, Guid objectId, DeleteEntityObjectsRequest deleteRequest)
		{
			var recordRepositoryProvider = _dependencyResolver.Get<IGenericRecordRepositoryProvider>();
			var recordRepository = recordRepositoryProvider.GetRepository(_schemaService.GetTypeNameById(typeId));
			recordRepository.Remove(recordRepository.Get(objectId),
				new BehaviorActionContext()
				{
					Data = deleteRequest
				});
		}

		public StartAsyncOperationResult RunDeleteOperationAsync(DeleteEntityObjectsRequest deleteRequest)
		{
			int requestHash;

			var objectIds = deleteRequest.ObjectReferences.Keys.ToArray();
			var affectedObjects = CollectAffectedObjects(deleteRequest.ObjectReferences, out requestHash);

			// An OperationHash of 0 skips the check. Otherwise the affected set collected now must
			// hash to the value from the evaluation, so objects added or removed in between abort
			// the delete.
			if (deleteRequest.OperationHash > 0 && requestHash != deleteRequest.OperationHash)
			{
                throw new InvalidOperationException("The original set of affected objects has been changed");
			}
			var operation = DeleteObjectOperationFactory.Get(_dependencyResolver, affectedObjects, deleteRequest.ExtraParams, (typeId, objectId) =>
				CustomObjectDelete(typeId, objectId, deleteRequest));
			BackgroundProcess process = null;

			var type = typeof (ObjectDeletionManager);

			if (objectIds.Length > MaxObjectsCountForSyncDelete)
			{
				// In the background the status text is set, then the operation runs and the
				// notification follows; the update action reports the operation's progress
				// percentage.
				process = _processManager.StartNew(
					info =>
					{
						info.StatusDetails = GRM.GetString(type, OperationStatusDetailsInProgressResourceKey);
						operation.Execute();
						NotifyObjectsDeleted(affectedObjects);
					});

				process.UpdateAction = info =>
				{
					info.OperationName = GRM.GetString(type, OperationNameResourceKey);
					info.Progress = operation.ProgressPercentage;
				};
			}
			else
			{
				try
				{
					operation.Execute();
					NotifyObjectsDeleted(affectedObjects);
				}
				catch (Exception ex)
				{
                    // Only inline failures are wrapped here; the notification runs only when
                    // Execute returns without throwing.
                    throw new PandoraException(ex);
				}
				
			}

			// In the inline case process is still null when it is passed here.
			return _processManager.CreateAsyncOperation(process, info => info.OperationName = GRM.GetString(type, OperationNameResourceKey));
		}
		
		private void NotifyObjectsDeleted(DeleteObjectInfo[] objectInfos)
		{
			// Only IDs that were neither skipped nor fragments are reported, matching the filter
			// used in evaluation.
			_concurrencyTrackingService.FireNotifyObjectsDeleted(objectInfos.Where(x => !x.SkipDelete && !x.IsFragment).Select(x => x.Id).ToArray(), _pandoraUserProfile);
		}

	    /// <summary>
	    /// Returns null with hash 0 for a null or empty dictionary; otherwise resolves each type
	    /// name to a type ID before collecting.
	    /// </summary>
	    private DeleteObjectInfo[] CollectAffectedObjects(IDictionary<Guid, string> items, out int hash)
        {
            hash = 0;
            if (items == null || items.Count == 0)
                return null;

			var itemsWithType =
                items.Select(item => new DeleteObjectInfo
                {
                    TypeId = SPSDataEngineSchemaReader.TypeGetIDFromName(item.Value),
                    Id = item.Key
                })
                .ToArray();
		    return CollectAffected(itemsWithType, out hash);
		}

		/// <summary>
		/// Returns the TypeID of the first SPSCommonClassBase row whose UsedInType equals objectId,
		/// or Guid.Empty when there is none.
		/// </summary>
		internal static Guid GetTypeId(Guid objectId)
		{
			var results = FragmentRequestBase.SimpleLoad(SPSDataEngineSchemaReader.ClassGetIDFromName("SPSCommonClassBase"), "TypeID", string.Format("UsedInType = '{0}'", objectId));
			return results.Rows.Count == 0 ? Guid.Empty : (Guid)results.Rows[0]["TypeID"];
		}

        /// <summary>
        /// Overridable so a subclass can supply a different collector to CollectAffected.
        /// </summary>
        protected virtual DeleteObjectCollector CreateObjectCollector()
        {
            return new DeleteObjectCollector(_dependencyResolver);
        }

        private DeleteObjectInfo[] CollectAffected(DeleteObjectInfo[] delObjectInfo, out int hash)
		{
            var collector = CreateObjectCollector();
		    var allAffectedObjects = collector.CollectAffectedObjects(delObjectInfo);
		    // Combines ID hashes over the sorted IDs, so the value does not depend on order; the
		    // sign bit is cleared and the low bit set so the result is always positive.
		    hash = (allAffectedObjects.Select(item => item.Id).OrderBy(id => id).Aggregate(17, (current, id) => unchecked(current * 31 + id.GetHashCode())) & int.MaxValue) | 1;
			return allAffectedObjects;
		}
	}
}
