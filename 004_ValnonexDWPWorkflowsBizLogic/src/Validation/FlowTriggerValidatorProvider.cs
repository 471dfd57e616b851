/*
 * Validates a trigger item by checking each property of the action definition whose TechnicalName
 * matches the trigger's Name. Unlike the action provider, it runs no action-level check. An
 * unknown trigger name does not return early; it yields an empty property list and therefore an
 * empty result.
 */
using Valnonex.DWP.Workflows.BizLogic.Validation.Validators;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Validation;
using Valnonex.DWP.Workflows.Contracts.Document;
using Valnonex.DWP.Workflows.Contracts.Services;
using Valnonex.Hosting.Contracts;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Valnonex.DWP.Workflows.BizLogic.Validation
{
    public class FlowTriggerValidatorProvider : ValidatorModelProviderBase<FlowTriggerItem>
    {
        /// <summary>
        /// The action service
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly IFlowActionService _actionService;

        /// <summary>
        /// The validators
        /// </summary>
        private readonly List<IValidator> _validators;

        public FlowTriggerValidatorProvider(IDependencyResolver resolver, IFlowActionService actionService) : base(resolver)
        {
            _actionService = actionService;
            // Only a property validator is registered, so triggers are checked property by
            // property and never against the definition as a whole.
            _validators = new List<IValidator>(1)
            {
                new ActionPropertyValidator(resolver.Get<ILocalizationService>()),
            };
        }

        /// <summary>
        /// Validates the flow trigger.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="validationContext">The validation context.</param>
        /// <returns>IEnumerable&lt;ValidationResult&gt;.</returns>
        public override IEnumerable<ValidationResult> Validate(FlowTriggerItem model, ValidationContext validationContext)
        {
            var validationResults = new List<ValidationResult>();
            var availableActions = _actionService.GetActions(true, true);
            var action = availableActions.FirstOrDefault(a => a.TechnicalName == model.Name);

            // A missing definition becomes an empty array, so the loop runs zero times and an
            // empty list is returned.
            var actionProperties = action?.Properties ?? Array.Empty<FlowActionPropertyInfo>();
            foreach (var actionPropInfo in actionProperties)
            {
                // Each property gets a fresh context whose object is that property, while the
                // items and service lookups carry over through ChangeScope.
                RunValidation<FlowActionPropertyInfo, IValidator>(_validators, v => validationResults.AddRange(v.Validate(actionPropInfo, model, validationContext.ChangeScope(actionPropInfo, Resolver))));
            }

            return validationResults;
        }
    }
}
