/*
 * Decides whether selected workflow components may be deleted and customises how the
 * cascade-delete framework removes workflows, workflow activities and workflow categories.
 * DeleteTaskValidator runs before a delete and rejects it when a selected component is locked,
 * active or flagged as system. The three SchemaTypeDeleteBehavior subclasses plug into the
 * framework through overrides: related-object mappers, extra related objects, the per-object
 * delete call, a pre-delete hook and the confirmation message. Deleting a workflow also pulls in
 * activation tasks whose stored parameters name it. Deleting a category first moves its components
 * and child categories up to its parent inside one transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Valnonex.BizLogic.Client.CascadeDelete;
using Valnonex.Common;
using Valnonex.Resources;
using Valnonex.Services.Client;
using Valnonex.ServiceRepository.Common.Engines.WorkflowFactory;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.ServiceRepository.Contracts.ServiceContracts;
using talnerex.SPS.BizLayer.Client.Tasks;
using talnerex.SPS.BizLayer.Client.Tasks.Attributes;
using talnerex.SPS.BizLayer.Client.Tasks.Contexts;
using talnerex.SPS.BizLayer.Client.Tasks.Validators;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Command;
using talnerex.SPS.DataLayer.Transaction;

namespace Valnonex.ServiceRepository.BizLogic.Delete
{
    /// <summary>
    /// Attached through ActionValidator to the workflow and workflow-activity behaviors, so it runs
    /// before either of them deletes anything.
    /// </summary>
    public class DeleteTaskValidator : TaskGenericValidator
    {
        private readonly ResHelper _resHelper = GRM.GetHelper(typeof(DeleteTaskValidator));

        public override void Validate(Task task)
        {
            base.Validate(task);

            // Only the first selected type decides which service is asked, so this assumes
            // SelectedTypes holds at least one entry and that every selected object shares that
            // type.
            var context = (GenericContext)task.DataContext;
            var typeId = context.SelectedTypes[0];

            // Selections of any other type pass with only the base validation.
            if (typeId == ServiceRepositoryConsts.PLSLXamlComponentTypeId)
            {
                // Select is lazy, so each GetComponent call happens while CheckComponents
                // enumerates, which is still inside the Execute lambda where the service is
                // available.
                GenericServiceFactory.Execute<IXamlComponentService>(svc => CheckComponents(context.SelectedObjects.Select(svc.GetComponent), _resHelper.GetTypeString("WorkflowType")));
            }
            else if (typeId == ServiceRepositoryConsts.PLSLBinaryComponentTypeId)
            {
                GenericServiceFactory.Execute<IBinaryComponentService>(svc => CheckComponents(context.SelectedObjects.Select(svc.GetComponent), _resHelper.GetTypeString("WorkflowActivityType")));
            }
        }

        /// <summary>
        /// Stops at the first component that gives a reason. The checks run in the order lock,
        /// active, system, so a component that is both locked and active reports only the lock.
        /// </summary>
        private void CheckComponents(IEnumerable<ComponentInfo> components, string componentType)
        {
            if (components != null)
            {
                string message = null;

                foreach (var component in components)
                {
                    if (component.Lock != null)
                        message = _resHelper.GetTypeString("ReasonLocked");
                    else if (component.State == ComponentState.Active)
                        message = _resHelper.GetTypeString("ReasonActive");
                    else if (component.System == 1)
                        message = _resHelper.GetTypeString("ReasonSystem");

                    if (message != null)
                        break;
                }

                if (message != null)
                {
                    var ex = new TaskValidationException(_resHelper.GetTypeString("Error.Title"));
                    // The message combines the component-kind label passed in by Validate with the
                    // reason found, and it is raised as a single validation error.
                    ex.ErrorMessages.Add(_resHelper.GetTypeString("Error.Message", componentType, message));
                    throw ex;
                }
            }
        }
    }

    [ActionValidator(typeof(DeleteTaskValidator))]
    public class DeleteWorkflowActivityBehavior : SchemaTypeDeleteBehavior
    {
        private readonly IBinaryComponentService _binaryComponentService;

        public DeleteWorkflowActivityBehavior(IBinaryComponentService binaryComponentService)
        {
            _binaryComponentService = binaryComponentService;
        }

        /// <summary>
        /// No relation expressions are returned, so deleting an activity component adds no related
        /// objects.
        /// </summary>
        public override DeleteObjectRelatedObjectsMapper[] GetRelatedObjectMappers()
        {
            return Array.Empty<DeleteObjectRelatedObjectsMapper>();
        }
        public override bool CustomObjectDelete(DeleteObjectInfo deleteObject)
        {
            _binaryComponentService.Delete(deleteObject.Id);

            return true;
        }
    }

    [ActionValidator(typeof(DeleteTaskValidator))]
    public class DeleteWorkflowBehavior : SchemaTypeDeleteBehavior
    {
        private readonly IXamlComponentService _xamlComponentService;

        public DeleteWorkflowBehavior(IXamlComponentService xamlComponentService)
        {
            _xamlComponentService = xamlComponentService;
        }

        /// <summary>
        /// Objects reached through the first relation use the mapper's default flags, while those
        /// reached through ImportWorkflow carry BlockDelete.
        /// </summary>
        public override DeleteObjectRelatedObjectsMapper[] GetRelatedObjectMappers()
        {
            return new[]
            {
                new DeleteObjectRelatedObjectsMapper
                {
                    RelationExpression = "T(SVMChangeTemplateClassBase).Workflow",
                },
                new DeleteObjectRelatedObjectsMapper
                {
                    RelationExpression = "T(SPSGenericConnectorClassWorkflow).ImportWorkflow",
                    BlockDelete = true,
                },
            };
        }

        /// <summary>
        /// Works in two passes. It loads the IDs of PLSLComponentClassBase rows whose object ID is
        /// among the deleted objects. It then reads every activation task row for one engine and
        /// deserializes its ActivationParms into WorkflowFactoryData. When the WorkflowId matches
        /// one of those IDs, the row's object is returned as a related object. For example, if the
        /// deleted workflows give components A and B, a task whose parameters name B is added, and
        /// one naming C is not.
        /// </summary>
        public override DeleteObjectInfo[] GetRelatedObjects(ICollection<DeleteObjectInfo> deletedObjects)
        {
            var classid = SPSDataEngineSchemaReader.ClassGetIDFromName("PLSLComponentClassBase");
            var xamldata = FragmentRequestBase.SimpleLoad(classid, "ID as wfID", AsqlHelper.BuildInCondition("[Expression-ObjectID]", deletedObjects.Select(d => d.Id)));
            var wfcomponents = new List<Guid>(xamldata.AsEnumerable().Select(row => row.Field<Guid>("wfID")));

            List<DeleteObjectInfo> relatedObjects = new List<DeleteObjectInfo>();

            // When no component rows match, the activation table is never queried and an empty
            // array is returned.
            if (wfcomponents.Count > 0)
            {
                var activityType = SPSDataEngineSchemaReader.TypeGetIDFromName("PLBEActivationType");
                var acivationClass = SPSDataEngineSchemaReader.ClassGetIDFromName("PLBEActivationClassTask");
                // Only tasks whose Engine column equals this fixed engine id are considered.
                var activationData = FragmentRequestBase.SimpleLoad(acivationClass, "ActivationParms,ID as taskID, [Expression-ObjectID] as objID", "Engine = '9F909491-1245-E211-DC8E-BC5FF41A70C0'");

                var formatter = new BinaryFormatter();
                foreach (System.Data.DataRow row in activationData.Rows)
                {
                    var parms = row["ActivationParms"] as byte[];
                    // Rows without a parameter blob cannot name a workflow and are skipped.
                    if (parms == null)
                        continue;

                    WorkflowFactoryData data;
                    using (var stream = new MemoryStream(parms, 0, parms.Length))
                    {
                        // The cast requires the blob to hold WorkflowFactoryData. Any other
                        // payload throws here and aborts the whole lookup.
                        data = (WorkflowFactoryData)formatter.Deserialize(stream);
                    }
                    if (wfcomponents.Contains(data.WorkflowId))
                    {
                        // Added with the activation type id and every flag set to false, so the
                        // task takes part in the delete like an ordinary object.
                        relatedObjects.Add(new DeleteObjectInfo
                        {
                            Id = (Guid)row["objID"],
                            TypeId = activityType,
                            BlockDelete = false,
                            IsFragment = false,
                            HideInDialog = false,
                            SkipDelete = false
                        });
                    }
                }
            }

            return relatedObjects.ToArray();
        }

        public override bool CustomObjectDelete(DeleteObjectInfo deleteObject)
        {
            _xamlComponentService.DeleteWithoutValidation(deleteObject.Id);

            return true;
        }
    }

    /// <summary>
    /// Carries no ActionValidator attribute, so category deletes do not go through
    /// DeleteTaskValidator.
    /// </summary>
    public class DeleteWorkflowCategoryBehavior : SchemaTypeDeleteBehavior
    {
        /// <summary>
        /// Resolved once per process, when the type is first initialised, and shared by
        /// BeforeDelete and GetMessage.
        /// </summary>
        private static readonly Guid WfCategoryTypeId = SPSDataEngineSchemaReader.TypeGetIDFromName("PLSLComponentCategoryType");

        public override DeleteObjectRelatedObjectsMapper[] GetRelatedObjectMappers() => Array.Empty<DeleteObjectRelatedObjectsMapper>();

        public override void BeforeDelete(DeleteObjectsOperationExecutionContext executionContext)
        {
            var wfcategoryIds = executionContext.DeleteObjects
                .Where(a => a.TypeId == WfCategoryTypeId)
                .Select(a => a.Id).ToList();

            // Returns early so that batches without categories open no transaction.
            if (wfcategoryIds.Count == 0)
                return;

            using (var scope = new SPSTransactionScope())
            {
                // Moves every component in a deleted category to that category's parent. For
                // example, a component in category C under parent P ends up in P. Components in a
                // top-level category are excluded by the IS NOT NULL condition and keep their
                // category.
                var cmd = new UpdateQueryCommand(SPSDataEngineSchemaReader.ClassGetIDFromName("PLSLComponentClassBase"), "Category", "Category.Parent AS Category", string.Join(" AND ", new[]
                {
                    AsqlHelper.BuildInCondition($"Category.[Expression-ObjectID]", wfcategoryIds),
                    "Category.Parent IS NOT NULL",
                }));
                cmd.Execute();
                
                // Applies the same one-level lift to child categories, so a category D under C
                // becomes a child of P. Both updates share the scope, so they take effect together
                // only when Complete is reached.
                cmd = new UpdateQueryCommand(SPSDataEngineSchemaReader.ClassGetIDFromName("PLSLComponentCategoryClassBase"), "Parent", "Parent.Parent AS Parent", string.Join(" AND ", new[]
                {
                    AsqlHelper.BuildInCondition($"Parent.[Expression-ObjectID]", wfcategoryIds),
                    "Parent.Parent IS NOT NULL",
                }));
                cmd.Execute();

                scope.Complete();
            }
        }

        /// <summary>
        /// A null collection yields null. If any category is among the deleted objects, the
        /// category-specific text replaces the base message for the whole batch.
        /// </summary>
        public override string GetMessage(ICollection<DeleteObjectInfo> deletedObjects)
        {
            if (deletedObjects == null)
                return null;
            
            var wfcategoryIds = deletedObjects
                .Where(a => a.TypeId == WfCategoryTypeId)
                .Select(a => a.Id).ToArray();

            if (wfcategoryIds.Length != 0)
            {
                return GRM.GetString(typeof(DeleteWorkflowCategoryBehavior), "CategoriesDelete");
            }

            return base.GetMessage(deletedObjects);
        }
    }
}
