/*
 * Validates and normalizes action records when they are modified, protects one fixed action from
 * being renamed or deleted, and clears the action service cache after every add, modify and
 * remove. On modify, the implementation type picks which fields are required and which are set to
 * null, Guid.Empty or false. The base OnModifing then runs, which passes the normalized record and
 * context.OldValue to each solution-builder change observer, and only after that is the cache
 * cleared. Removing the fixed action throws before the base hook runs, so observers are never told
 * about a removal that was refused.
 */
using System;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Persistence.Contracts.Entities;
using Valnonex.Common;
using Valnonex.Persistence.Contracts;
using talnerex.SPS.DataLayer;

namespace Valnonex.Pandora.BizLogic.Behaviors
{
    public class ActionEntityBehaviour : CommonSolutionBuilderBehavior<ActionRecord>
    {
        /// <summary>
        /// Id of the record whose InternalName must stay "ExportAll" and which can never be
        /// removed; it is checked in OnModifing and OnRemoving.
        /// </summary>
        private readonly Guid _exportAllId = Guid.Parse("7b896232-b696-c615-f659-08d6a7065414");

        public ActionEntityBehaviour(IDependencyResolver dependencyResolver)
            : base(dependencyResolver)
        {
        }

        public override void OnAdded(ActionRecord dbRecord, BehaviorActionContext context)
        {
            base.OnAdded(dbRecord, context);
            // The cache is cleared after the base hook, so it is refreshed only once the added
            // record has gone through the base processing.
            ClearActionsCache();
        }

        public override void OnModifing(ActionRecord dbRecord, BehaviorActionContext context)
        {
            // The comparison is ordinal and case-sensitive, so for this id "exportall", null or
            // any other name throws; for every other id the name is free.
            if (dbRecord.Id == _exportAllId && dbRecord.ActionItemFragment.InternalName != "ExportAll")
            {
                // The leading true is the user-friendly flag, the same first argument that the
                // widget behaviours pass by name.
                throw new PandoraException(
                    true,
                    "UnableRenameExportAll",
                    "Unable to rename Export All Action");
            }

            // The switch runs before base.OnModifing so observers receive the already-cleared
            // fields. Matching is case-sensitive: "C" is not "c" and falls to the default branch.
            switch (dbRecord.ActionItemFragment.ImplementationType)
            {
                case "c":
                    // Type "c" needs a controller name; both null and "" throw before any field is
                    // touched.
                    if (string.IsNullOrEmpty(dbRecord.ControllerFragment.Controller))
                    {
                        throw new PandoraException("ControllerIsNotSet", "Controller is not set");
                    }

                    // ControllerAs and ControllerUrl are kept for "c"; only the widget and
                    // service-operation fields are reset.
                    dbRecord.ActionItemFragment.Widget = Guid.Empty;
                    dbRecord.ActionItemFragment.ServiceOperation = null;
                    dbRecord.ActionItemFragment.ConfirmationMessage = null;
                    dbRecord.ActionItemFragment.OpenDialogOnSuccess = false;

                    break;
                case "s":
                    // Type "s" checks only for null, so any service operation value passes.
                    if (dbRecord.ActionItemFragment.ServiceOperation == null)
                    {
                        throw new PandoraException("ServiceOperationIsNotSet", "Service operation is not set");
                    }

                    // ServiceOperation, ConfirmationMessage and OpenDialogOnSuccess are kept for
                    // "s".
                    dbRecord.ActionItemFragment.Widget = Guid.Empty;
                    dbRecord.ControllerFragment.Controller = null;
                    dbRecord.ControllerFragment.ControllerAs = null;
                    dbRecord.ControllerFragment.ControllerUrl = null;

                    break;
                case "u":
                    // Type "u" has no required field and keeps only ControllerUrl out of the
                    // controller and action fields.
                    dbRecord.ControllerFragment.Controller = null;
                    dbRecord.ControllerFragment.ControllerAs = null;
                    dbRecord.ActionItemFragment.Widget = Guid.Empty;
                    dbRecord.ActionItemFragment.ServiceOperation = null;
                    dbRecord.ActionItemFragment.ConfirmationMessage = null;
                    dbRecord.ActionItemFragment.OpenDialogOnSuccess = false;

                    break;
                case "f":
                    // Reads the raw column from the underlying SPSObject. If Source is not an
                    // SPSObject, the null-conditional chain yields null rather than DBNull, so no
                    // exception is thrown.
                    var workflowId = (dbRecord.Adapter.Source as SPSObject)?["PDRActionClassBase"]["Workflow"];
                    if (workflowId is DBNull)
                    {
                        throw new PandoraException("WorkflowIsNotSet", "Workflow is not set");
                    }

                    // Type "f" keeps the service operation, confirmation message and dialog flag,
                    // and clears the widget and controller fields.
                    dbRecord.ActionItemFragment.Widget = Guid.Empty;
                    dbRecord.ControllerFragment.Controller = null;
                    dbRecord.ControllerFragment.ControllerAs = null;
                    dbRecord.ControllerFragment.ControllerUrl = null;
                    break;
                default:
                    // A null or empty type is stored as "w". Any other unknown value is left
                    // unchanged; for example, "x" stays "x" but still has its controller and
                    // service fields cleared, while Widget is kept.
                    if (string.IsNullOrEmpty(dbRecord.ActionItemFragment.ImplementationType))
                    {
                        dbRecord.ActionItemFragment.ImplementationType = "w";
                    }

                    dbRecord.ControllerFragment.Controller = null;
                    dbRecord.ControllerFragment.ControllerAs = null;
                    dbRecord.ControllerFragment.ControllerUrl = null;
                    dbRecord.ActionItemFragment.ServiceOperation = null;
                    dbRecord.ActionItemFragment.ConfirmationMessage = null;
                    dbRecord.ActionItemFragment.OpenDialogOnSuccess = false;
                    break;
            }

            base.OnModifing(dbRecord, context);
            ClearActionsCache();
        }

        public override void OnRemoving(ActionRecord dbRecord, BehaviorActionContext context)
        {
            // The check comes before base.OnRemoving, so a refused removal raises no observer
            // notification.
            if (dbRecord.Id == _exportAllId)
            {
                throw new PandoraException(
                    "UnableDeleteDefaultServer",
                    "Unable to delete Action Export All");
            }

            // The base passes (null, dbRecord) to each change observer, which marks the record as
            // removed.
            base.OnRemoving(dbRecord, context);
        }

        public override void OnRemoved(ActionRecord dbRecord, BehaviorActionContext context)
        {
            base.OnRemoved(dbRecord, context);
            // Cleared in OnRemoved rather than OnRemoving, so the cache is not refreshed for a
            // removal that was refused.
            ClearActionsCache();
        }

        /// <summary>
        /// IActionService is resolved on each call instead of being held in a field.
        /// </summary>
        private void ClearActionsCache()
        {
            var actionService = DependencyResolver.Get<IActionService>();
            actionService.ClearCache();
        }
    }
}
