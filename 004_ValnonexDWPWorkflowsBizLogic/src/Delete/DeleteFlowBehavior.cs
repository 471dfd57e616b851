/*
 * Prepares workflow records for deletion and finds what depends on them. In BeforeDelete, system
 * workflows are refused unless the user is in development mode. Intermediate versions and
 * compliance rules are then removed before the base step runs. GetFlowRelatedObjects collects
 * three kinds of dependents in turn: process instances, XAML components, and activation tasks.
 * Activation tasks are found through their serialized parameters. It returns early once a stage
 * finds nothing further to follow. The declared relation mappers add change templates and
 * connector import workflows, and the second of these blocks deletion.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Valnonex.BizLogic.Client;
using Valnonex.BizLogic.Client.CascadeDelete;
using Valnonex.Common;
using Valnonex.Common.Extensions;
using Valnonex.DWP.Workflows.BizLogic;
using Valnonex.DWP.Workflows.BizLogic.Services;
using Valnonex.DWP.Workflows.Contracts.Versioning;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.BizLogic.Delete;
using Valnonex.Pandora.Contracts;
using Valnonex.Persistence.Contracts;
using Valnonex.ServiceRepository.Common.Engines.WorkflowFactory;
using Valnonex.ServiceRepository.Contracts.Workflows;

namespace Valnonex.DWP.Workflows.BizLogic.Delete
{
    public class DeleteFlowBehavior : CommonSolutionBuilderDeletBehavior
    {
        /// <summary>
        /// These services are resolved only on first use. The user profile is read once in the
        /// constructor instead.
        /// </summary>
        private readonly Lazy<IDbProvider> _dbProvider;
        private readonly Lazy<ISchemaService> _schemaService;
        private readonly Lazy<IComplianceRuleService> _coRuService;
        private readonly bool _isDevMode;

        public DeleteFlowBehavior(IDependencyResolver dependencyResolver) : base(dependencyResolver)
        {
            _dbProvider = new Lazy<IDbProvider>(dependencyResolver.Get<IDbProvider>);
            _schemaService = new Lazy<ISchemaService>(dependencyResolver.Get<ISchemaService>);
            _coRuService = new Lazy<IComplianceRuleService>(dependencyResolver.Get<IComplianceRuleService>);
            _isDevMode = dependencyResolver.Get<IPandoraUserProfile>().IsDevelopmentMode;
        }

        public override DeleteObjectRelatedObjectsMapper[] GetRelatedObjectMappers() => new[]
        {
            new DeleteObjectRelatedObjectsMapper { RelationExpression = $"T(SVMChangeTemplateClassBase).Workflow.ModernWorkflow"},
            new DeleteObjectRelatedObjectsMapper { RelationExpression = $"T(SPSGenericConnectorClassWorkflow).ImportWorkflow.ModernWorkflow", BlockDelete = true}
        };

        public override void BeforeDelete(DeleteObjectsOperationExecutionContext executionContext)
        {
            var workflowIds = executionContext.DeleteObjects.Select(objectInfo => objectInfo.Id).ToList();

            // In development mode the query is skipped entirely. Otherwise one selected row
            // flagged IsSystem is enough to throw.
            if (!_isDevMode
                && _dbProvider.Value.GetUnsecureData("DWPWorkflowClassBase", "ID"
                        , "IsSystem = 1 and " + AsqlHelper.BuildInCondition("ID", workflowIds)).Rows.Count > 0)
                throw new PandoraException(false, "CanNotDeleteSystemWorkflows", "System workflows can not be deleted!");

            // This runs only after the system check passes, so a refused request leaves
            // intermediate versions untouched. Rows are matched on their Flow column against the
            // workflow IDs.
            _dbProvider.Value.Delete("DWPWorkflowClassIntermediateVersion", AsqlHelper.BuildInCondition(nameof(DWPWorkflowVersionInfo.Flow), workflowIds));
            // Compliance rules are removed one workflow ID at a time, in list order.
            workflowIds.ForEach(_coRuService.Value.RemoveFlowRelatedComplianceRules);

            base.BeforeDelete(executionContext);
        }

        public override DeleteObjectInfo[] GetRelatedObjects(ICollection<DeleteObjectInfo> deletedObjects) => GetFlowRelatedObjects(deletedObjects);

        private DeleteObjectInfo[] GetFlowRelatedObjects(ICollection<DeleteObjectInfo> deletedObjects)
        {
            var relatedObjects = new List<DeleteObjectInfo>();
            // Matches instances whose workflow process instance points, through its modern
            // workflow version, at a deleted ID, limited to State 1 or 32. FragmentId is read here
            // but only ObjectId is used below.
            var plvirtualObjects = _dbProvider.Value.GetUnsecureData("PLSLProcessInstanceClassBase"
                , "[Expression-ObjectID] as ObjectId, UsedInTypePLSLWorkflowProcessInstanceType.RelatedPLSLWorkflowProcessInstanceClassBase.ID as FragmentId"
                , AsqlHelper.BuildInCondition("UsedInTypePLSLWorkflowProcessInstanceType.RelatedPLSLWorkflowProcessInstanceClassBase.Workflow.ModernWorkflowVersion.[Expression-ObjectID]", deletedObjects.Select(d => d.Id)) + " and State in (1, 32)"
                , r => (ObjectId: r.GetField<Guid>("ObjectId"), FragmentId: r.GetField<Guid>("FragmentId"))); //PLVirtualInstances

            if (plvirtualObjects.Any())
            {
                relatedObjects.AddRange(
                    plvirtualObjects.Select(f => CreateForDelete( _schemaService.Value.GetTypeIdByName("PLSLWorkflowProcessInstanceType"), f.ObjectId)));
            }


            // Reads the XAML workflow component attached to each deleted workflow. Its object ID
            // feeds the component lookup that follows.
            var xamlActivationComponents = _dbProvider.Value.GetUnsecureData("DWPWorkflowClassBase"
                , "XamlWorkflow.ID as FragmentId, XamlWorkflow.[Expression-ObjectID] as ObjectId"
                , AsqlHelper.BuildInCondition("ID", deletedObjects.Select(d => d.Id))
                , r => (ObjectId: r.GetField<Guid>("ObjectId"), FragmentId: r.GetField<Guid>("FragmentId"))); //content of components based on deleted workflows


            if (!xamlActivationComponents.Any())
                return relatedObjects.ToArray(); //no actions &components -> out

            relatedObjects.AddRange(xamlActivationComponents.Select(f => CreateForDelete(_schemaService.Value.GetTypeIdByName("PLSLXamlComponentType"), f.ObjectId)));

            // Turns the XAML component object IDs into component row IDs. These row IDs are what
            // activation parameters refer to as WorkflowId.
            var componentIds = _dbProvider.Value.GetUnsecureData("PLSLComponentClassBase", "ID as wfID"
                , AsqlHelper.BuildInCondition("[Expression-ObjectID]", xamlActivationComponents.Select(d => d.ObjectId))
                , r => r.GetField<Guid>("wfID")); //workflows based on deleted workflow

            if (!componentIds.Any())
                return relatedObjects.ToArray(); //no components -> out

            // The engine filter is the only database condition, so activations of every workflow
            // on that engine are loaded and narrowed in memory below.
            var cond = "Engine = '9F909491-1245-E211-DC8E-BC5FF41A70C0'";
            var activations = _dbProvider.Value.GetUnsecureData("PLBEActivationClassTask"
                , "ActivationParms as ActivationParameters, [Expression-ObjectID] as objID"
                , cond
                , r => (ActivationParameters: r.GetField<byte[]>("ActivationParameters"), objID: r.GetField<Guid>("objID"))); //all activations


            var formatter = new BinaryFormatter();
            // Rows with no parameter bytes are skipped. Each remaining buffer is deserialized into
            // WorkflowFactoryData. For example, with componentIds {C1}, an activation whose
            // WorkflowId is C1 is added and one with C2 is skipped.
            foreach (var (buffer, objId) in activations)
            {
                if (buffer == null)
                    continue;

                WorkflowFactoryData activationParms;
                using (var stream = new MemoryStream(buffer, 0, buffer.Length))
                {
                    activationParms = (WorkflowFactoryData)formatter.Deserialize(stream);
                }
                if (!componentIds.Contains(activationParms.WorkflowId))
                    continue;

                // The activation is added under its object ID with the PLBEActivationType type ID.
                // That type ID is looked up once per match.
                relatedObjects.Add(CreateForDelete(_schemaService.Value.GetTypeIdByName("PLBEActivationType"), objId));
            }

            return relatedObjects.ToArray();
        }

        /// <summary>
        /// Builds the same unflagged delete info as the action behavior's helper of the same name.
        /// </summary>
        internal static DeleteObjectInfo CreateForDelete(Guid typeId, Guid objectId) => new DeleteObjectInfo
        {
            Id = objectId,
            TypeId = typeId,
            BlockDelete = false,
            IsFragment = false,
            HideInDialog = false,
            SkipDelete = false
        };
    }

}
