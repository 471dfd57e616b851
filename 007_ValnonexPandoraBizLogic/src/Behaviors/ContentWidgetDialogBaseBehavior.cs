/*
 * Adds dialog-specific rules to the content widget pipeline. New dialog templates start with an
 * empty DataModelExtension serialized to JSON. On modify, a visibility condition is checked twice,
 * first by schema validation against the entity's main class and then by a trial count query, and
 * any failure throws. On save, after the base name checks, a dialog bound to a service without an
 * entity must have the operations its purpose needs. A missing priority is then derived from other
 * dialogs of the same entity.
 */
using System;
using System.Linq;
using Valnonex.Common;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Contracts.ContentWidget.Layout;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;
using Valnonex.Common.Json;
using Valnonex.Pandora.Contracts.Dialog;

namespace Valnonex.Pandora.BizLogic.Behaviors
{
    public class ContentWidgetDialogBaseBehavior<T> : ContentWidgetBaseBehavior<T>
        where T : ContentWidgetDialogBaseRecord
    {
        /// <summary>
        /// Suffix of the UsedInType column in the priority query, supplied by the concrete
        /// behavior.
        /// </summary>
        private readonly string _entityName;

        private readonly IDbProvider _dbProvider;

        private readonly ISchemaService _schemaService;


        public ContentWidgetDialogBaseBehavior(IDependencyResolver resolver, string entityName)
            : base(resolver)
        {
            _dbProvider = resolver.Get<IDbProvider>();
            _schemaService = resolver.Get<ISchemaService>();
            _entityName = entityName;
        }

        protected override void InitTemplateInfo(T dbRecord, TemplateInfo templateInfo)
        {
            base.InitTemplateInfo(dbRecord, templateInfo);
            templateInfo.DataModelExtention = new DataModelExtension().ToJson();
        }


        public override void OnModifing(T dbRecord, BehaviorActionContext context)
        {
            if (!String.IsNullOrEmpty(dbRecord.ContentWidgetDialog.VisibilityCondition))
            {
                // The condition is checked against the main class of the dialog's entity type.
                var mainClass =
                    this._schemaService.GetType(dbRecord.ContentWidgetDialog.Entity).MainClass.InternalName;
                var validationResult =
                    this._schemaService.ValidateCondition(mainClass, dbRecord.ContentWidgetDialog.VisibilityCondition);
                if (!validationResult.IsValid)
                {
                    throw new PandoraException(true, "InvalidVisibilityCondition",
                        "The provided Visibility Condition is invalid. {0}", validationResult.ErrorMessage);
                }

                // A condition that passes schema validation is also run as the filter of a
                // count(1) query whose result is discarded; any exception becomes
                // InvalidVisibilityCondition with the original message.
                try
                {
                    this._dbProvider.GetData(mainClass, "count(1) as cnt", dbRecord.ContentWidgetDialog.VisibilityCondition);
                }
                catch (Exception ex)
                {
                    throw new PandoraException(true, "InvalidVisibilityCondition",
                        "The provided Visibility Condition is invalid. {0}", ex.Message);
                }

            }

            // The base modify logic runs only after the condition checks pass.
            base.OnModifing(dbRecord, context);
        }

        public override void OnSaving(T dbRecord, BehaviorActionContext context)
        {
            base.OnSaving(dbRecord, context);

            // A context that is not a DialogActionContext arrives as null, which ValidatePriority
            // treats as an empty dialog id.
            ValidatePriority(dbRecord, context as DialogActionContext);
        }

        private void ValidatePriority(T dbRecord, DialogActionContext context)
        {
            var dbProvider = DependencyResolver.Get<IDbProvider>();

            if (dbRecord.ContentWidgetDialog.Service.HasValue && String.IsNullOrEmpty(dbRecord.ContentWidgetDialog.Entity))
            {
                // Applies only to service-backed dialogs without an entity. Each
                // SupportedOperation value, with DBNull counting as 0, is OR-ed into one
                // OperationType flag set.
                var operations = dbProvider.GetUnsecureData("PLSLWebServiceOperation", "SupportedOperation",
                    $"Service = '{dbRecord.ContentWidgetDialog.Service}'", r => (r[0] == DBNull.Value) ? 0 : (int)r[0]);


                var type = Services.Description.Contracts.OperationType.None;

                foreach (var operation in operations)
                {
                    type = type | (Services.Description.Contracts.OperationType)operation;
                }

                int purpose = dbRecord.ContentWidgetDialog.Purpose;

                // Read is required for every service-backed dialog, whatever its purpose or dialog
                // id.
                if ((type & Services.Description.Contracts.OperationType.Read) == Services.Description.Contracts.OperationType.None)
                {
                    throw new PandoraException("ReadOperationIsNotSupported", "Selected service does not support `Read` operation");
                }
                // Dialogs with one specific dialog id skip the purpose checks; a null context
                // gives Guid.Empty and is still checked.
                if (
                    (context?.DialogId ?? Guid.Empty) != Guid.Parse("b6815153-ed87-ca73-eefc-08d3217f3a4b"))
                {
                    // Purpose 0 needs Create and Update, 1 needs Create, 2 needs Update, and 3 or
                    // more needs nothing beyond Read.
                    if (purpose < 2 && (type &
                        Services.Description.Contracts.OperationType.Create) ==
                        Services.Description.Contracts.OperationType.None)
                    {
                        throw new PandoraException("CreateOperationIsNotSupported",
                                                    "Selected service does not support `Create` operation");
                    }
                    if ((purpose == 0 || purpose == 2) && (type &
                                            Services.Description.Contracts.OperationType.Update) ==
                                            Services.Description.Contracts.OperationType.None)
                    {
                        throw new PandoraException("EditOperationIsNotSupported",
                                                    "Selected service does not support `Edit` operation");
                    }
                }

                // Entity becomes an empty string, so the priority query below compares against
                // other dialogs whose entity is also empty.
                dbRecord.ContentWidgetDialog.Entity = "";
            }

            // An explicit priority is only checked for being non-negative and is kept as given.
            if (dbRecord.ContentWidgetDialog.Priority.HasValue)
            {
                if (dbRecord.ContentWidgetDialog.Priority < 0)
                {
                    throw new PandoraException("PriorityLessZero", "`Priority` cannot be less then 0.");
                }
                return;
            }

            // Otherwise the priority is the highest priority among other dialogs of the same
            // entity whose UsedInType column is set, plus 10, or 0 when there is none; for
            // example, a maximum of 20 gives 30.
            dbRecord.ContentWidgetDialog.Priority = dbProvider.GetData(
                    "PDRContentWidgetClassDialog",
                    "max(Priority) as maxPriority",
                    $"Entity = '{dbRecord.ContentWidgetDialog.Entity?.Replace("'", "''")}' AND ID <> '{dbRecord.ContentWidgetDialog.Id}' AND UsedInType{_entityName} IS NOT NULL",
                    r =>
                    {
                        var val = r[0];
                        return (val == DBNull.Value) ? 0 : ((int)r[0]) + 10;
                    }
                ).FirstOrDefault();
        }
    }
}
