/*
 * Handles wizard widgets. It builds the data-model extension for the widget's template and passes
 * later changes on to the template service. When template info is set up, a data definition yields
 * a "Data definition" source. Without one, a service operation and/or a workflow yields a "Submit
 * Data" source. On modification, the new record is compared with the old one, and exactly one kind
 * of change is forwarded: data definition, service operation or workflow. Workflow object ids are
 * resolved to workflow ids through PLSLXamlComponentClassBase in both paths.
 */
using System;
using Valnonex.Hosting.Contracts;
using Valnonex.Common;
using Valnonex.Common.Json;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ContentWidget.Layout;

namespace Valnonex.Pandora.BizLogic.Behaviors
{
    public class ContentWidgetWizardBehavior : ContentWidgetBaseBehavior<ContentWidgetWizardRecord>
    {
        private readonly IDependencyResolver _resolver;
        public ContentWidgetWizardBehavior(IDependencyResolver resolver) : base(resolver)
        {
            _resolver = resolver;
        }

        protected override void InitTemplateInfo(ContentWidgetWizardRecord dbRecord, TemplateInfo templateInfo)
        {
            base.InitTemplateInfo(dbRecord, templateInfo);

            // A non-blank DataDefinition takes precedence: the operation and the workflow are then
            // ignored for the extension.
            if (!string.IsNullOrWhiteSpace(dbRecord.ContentWidgetWizard.DataDefinition))
            {
              templateInfo.DataModelExtention = new DataModelExtension
                {
                    Sources = new[]
                    {
                        new DataModelSource
                        {
                            Name = "Data definition",
                            Path = "DataDefinition",
                            Id = Guid.NewGuid(),
                            DataDefinition = dbRecord.ContentWidgetWizard.DataDefinition
                        }
                    }
                }.ToJson();
            }
            else
            {
                var workflowId = GetWorkflowId(dbRecord.ContentWidgetWizard.Workflow);
                var serviceOperation = dbRecord.ContentWidgetWizard.ServiceOperation;

                // With neither an operation nor a resolvable workflow, DataModelExtention keeps
                // whatever the base call left in it.
                if (serviceOperation == Guid.Empty &&
                    workflowId == Guid.Empty)
                {
                    return;
                }

                var submitDataModelSource = new DataModelSource
                {
                    Name = "Submit Data",
                    Path = "SubmitData",
                    Id = Guid.NewGuid(),
                    OperationId = serviceOperation,
                    WorkflowId = workflowId
                };

                // Only a resolved workflow sets a relative path and HttpMethod "2". With only an
                // operation, the source carries just the OperationId.
                if (workflowId != Guid.Empty)
                {
                    submitDataModelSource.RelativePath = $"api/workflow/start/{workflowId}";
                    submitDataModelSource.HttpMethod = "2";
                }

                var dataModelExtension = new DataModelExtension
                {
                    Sources = new[] {submitDataModelSource}
                };
                templateInfo.DataModelExtention = dataModelExtension.ToJson();
            }
        }

        public override void OnModified(ContentWidgetWizardRecord dbRecord, BehaviorActionContext context)
        {
            // Without a previous record there is nothing to compare, so only the base logic runs.
            var oldRecord = context.OldValue as ContentWidgetWizardRecord;
            if (oldRecord == null)
            {
                base.OnModified(dbRecord, context);
                return;
            }
            var templateService = _resolver.Get<IContentWidgetTemplateService>();

            // The branches exclude each other. When a data definition is set, only a change to it
            // is forwarded. Otherwise an operation change wins, and a workflow change is forwarded
            // only when the operation is unchanged.
            if (!string.IsNullOrEmpty(dbRecord.ContentWidgetWizard.DataDefinition))
            {
                if (dbRecord.ContentWidgetWizard.DataDefinition != oldRecord.ContentWidgetWizard.DataDefinition)
                {
                    templateService.UpdateDataDefinition(dbRecord.ContentWidgetBase.Template,
                        dbRecord.ContentWidgetWizard.DataDefinition);
                }
            }
            else if (dbRecord.ContentWidgetWizard.ServiceOperation != oldRecord.ContentWidgetWizard.ServiceOperation)
            {
                templateService.UpdateSubmitData(dbRecord.ContentWidgetBase.Template,
                    dbRecord.ContentWidgetWizard.ServiceOperation, oldRecord.ContentWidgetWizard.ServiceOperation);
            }
            else if (dbRecord.ContentWidgetWizard.Workflow != oldRecord.ContentWidgetWizard.Workflow)
            {
                // The new workflow is resolved through GetWorkflowId, while the old value is
                // passed as stored on the record. The last argument is true.
                templateService.UpdateSubmitData(dbRecord.ContentWidgetBase.Template,
                    GetWorkflowId(dbRecord.ContentWidgetWizard.Workflow), oldRecord.ContentWidgetWizard.Workflow, true);
            }

            base.OnModified(dbRecord, context);
        }

        /// <summary>
        /// Guid.Empty returns at once, without a query. An id with no matching row also gives
        /// Guid.Empty. Otherwise the result is the row's Expression-ObjectID, cast to Guid.
        /// </summary>
        private Guid GetWorkflowId(Guid workflowObjectId)
        {
            if (workflowObjectId == Guid.Empty)
            {
                return Guid.Empty;
            }

            var dbProvider = _resolver.Get<IDbProvider>();

            var workflowIdTable = dbProvider.GetUnsecureData("PLSLXamlComponentClassBase",
                "[Expression-ObjectID] AS WorkflowID",
                $"ID = '{workflowObjectId}'");

            return workflowIdTable.Rows.Count == 0 ? Guid.Empty : (Guid)workflowIdTable.Rows[0]["WorkflowID"];
        }
    }
}
