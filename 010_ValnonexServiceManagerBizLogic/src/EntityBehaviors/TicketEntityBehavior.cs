/*
 * Handles generic tickets in the step-based behavior pipeline. When a dialog picks Incident or
 * ServiceRequest, it converts the ticket into that type. ReadyToTransform and Transform both get
 * the target from the dialog context via GetTargetType. Transform then has the incident service
 * transmute the object and reloads it through the target type's repository under the same id. It
 * applies Modify with the context and hands the result to the base Transform. Contexts that are
 * not dialog contexts fall back to the base behavior entirely.
 */
using System;
using Valnonex.Contracts.ServiceManagement.DataContracts;
using Valnonex.Contracts.ServiceManagement.ServiceContracts;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Contracts.Dialog;
using Valnonex.Persistence.Contracts;
using Valnonex.ServiceManager.BizLogic.Entities;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using talnerex.SPS.Utility.GlobalConfiguration;

namespace Valnonex.ServiceManager.BizLogic.EntityBehaviors
{
    public class TicketEntityBehavior : TicketBaseEntityBehavior<TicketRecord>
    {
        /// <summary>
        /// These strings must match what GetTargetType returns and what Transform switches on;
        /// IncidentRecord.TypeName returns the same incident string.
        /// </summary>
        private const string IncidentTypeName = "SPSActivityTypeIncident";
        private const string ServiceRequestTypeName = "SPSActivityTypeServiceRequest";

        public TicketEntityBehavior(IDependencyResolver resolver)
            : base(resolver)
        { }
        
        /// <summary>
        /// A new Guid is parsed from the literal on every read.
        /// </summary>
        protected override Guid? EndUserCreateDialogId
        {
            get { return new Guid("717e4bad-7896-c996-2f9c-08d45cb03ff0"); }
        }
        
        protected override TicketType TicketType
        {
            get { return TicketType.Ticket; }
        }

        protected override Guid Category
        {
            get { return GlobalConfigurationProvider.Instance.ServiceDeskConfiguration.DefaultCategoryTickets; }
        }

        #region IStepBasedEntityBehavior

        /// <summary>
        /// With a dialog context the base check is skipped: the ticket is ready only if the dialog
        /// names Incident or ServiceRequest.
        /// </summary>
        public override bool ReadyToTransform(TicketRecord dbRecord, BehaviorActionContext context)
        {
            var dialogContext = context as DialogActionContext;
            return dialogContext != null ? !string.IsNullOrEmpty(GetTargetType(dialogContext)) : base.ReadyToTransform(dbRecord, context);
        }

        public override DbRecord Transform(TicketRecord dbRecord, BehaviorActionContext context)
        {
            var dialogContext = context as DialogActionContext;
            if (dialogContext != null)
            {
                // Stays the original ticket unless one of the cases below replaces it.
                TicketRecord returnRecord = dbRecord;
                string targetTypeName = GetTargetType(dialogContext);
                if (!string.IsNullOrEmpty(targetTypeName))
                {
                    var repositoryProvider = Resolver.Get<IGenericRecordRepositoryProvider>();
                    switch (targetTypeName)
                    {
                        case IncidentTypeName:
                            // Transmutation runs before Get, so the target repository looks up the
                            // same id only after the conversion. The insert-event flag is true
                            // only for an Insert action.
                            Transform(dbRecord, targetTypeName, context.Action == BehaviorAction.Insert);
                            var incidentRepository = repositoryProvider.GetRepository<IncidentRecord>(targetTypeName);
                            var incident = incidentRepository.Get(dbRecord.Id);
                            // Modify takes the record by ref, so the repository may replace the
                            // instance; the possibly replaced one is what gets returned.
                            incidentRepository.Modify(ref incident, context);
                            returnRecord = incident;
                            break;

                        case ServiceRequestTypeName:
                            Transform(dbRecord, targetTypeName, context.Action == BehaviorAction.Insert);
                            var serviceRequestRepository = repositoryProvider.GetRepository<ServiceRequestRecord>(targetTypeName);
                            var serviceRequest = serviceRequestRepository.Get(dbRecord.Id);
                            serviceRequestRepository.Modify(ref serviceRequest, context);
                            returnRecord = serviceRequest;
                            break;
                    }
                }

                // Runs the base transformation on the converted record, or on the original if no
                // target was found.
                return base.Transform(returnRecord, context);
            }

            return base.Transform(dbRecord, context);
        }

        #endregion

        /// <summary>
        /// Builds a transmutation request for this single record id, from its current TypeName to
        /// the target, and passes it to the incident service.
        /// </summary>
        private void Transform(TicketRecord dbRecord, string targetTypeName, bool raiseCoRuTypeInsertEvent)
        {
            IIncidentService incidentService = Resolver.Get<IIncidentService>();
            incidentService.Transmute(new TransmutationInfo
                                      {
                                          ObjectIds = new[] {dbRecord.Id},
                                          SourceTypeName = dbRecord.TypeName,
                                          TargetTypeName = targetTypeName,
                                          RaiseCoRuTypeInsertEvent = raiseCoRuTypeInsertEvent
                                      });
        }

        /// <summary>
        /// Maps the ticket type chosen in the dialog to a type-name string. Every other TicketType,
        /// including Ticket, yields null, which callers treat as nothing to convert.
        /// </summary>
        private string GetTargetType(DialogActionContext dialogContext)
        {
            switch (GetTicketTypeFromDialogContext(dialogContext))
            {
                case TicketType.Incident:
                    return IncidentTypeName;

                case TicketType.ServiceRequest:
                    return ServiceRequestTypeName;

                default:
                    return null;
            }
        }
    }
}
