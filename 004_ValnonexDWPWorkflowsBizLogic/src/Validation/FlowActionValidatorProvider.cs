/*
 * Validates one flow action item against its definition from the action service. It finds the
 * FlowActionInfo whose TechnicalName equals the item's Name and runs the FlowActionInfo validators
 * on that definition. It then runs the FlowActionPropertyInfo validators on each property of the
 * definition, each time with a context rescoped to the object being checked. An unknown action
 * yields no results at all.
 */
using Valnonex.DWP.Workflows.BizLogic.Validation.Validators;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Validation;
using Valnonex.DWP.Workflows.Contracts.Document;
using Valnonex.DWP.Workflows.Contracts.Schema;
using Valnonex.DWP.Workflows.Contracts.Services;
using Valnonex.Hosting.Contracts;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Valnonex.DWP.Workflows.Contracts.Persistence;

namespace Valnonex.DWP.Workflows.BizLogic.Validation
{
    public class FlowActionValidatorProvider : ValidatorModelProviderBase<FlowActivityItem>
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

        public FlowActionValidatorProvider(IDependencyResolver resolver, IFlowActionService actionService) : base(resolver)
        {
            _actionService = actionService;
            // Both validators share one list. At each step, RunValidation keeps only those whose
            // base class has FlowActionInfo or FlowActionPropertyInfo as its first generic
            // argument, so adding a validator with another base type leaves it silently unused.
            _validators = new List<IValidator>(2)
            {
                new ActionValidator(resolver.Get<ILocalizationService>()),
                new ActionPropertyValidator(resolver.Get<ILocalizationService>()),
            };
        }

        /// <summary>
        /// Validates the specified model.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="validationContext">The validation context.</param>
        /// <returns>IEnumerable&lt;ValidationResult&gt;.</returns>
        public override IEnumerable<ValidationResult> Validate(FlowActivityItem model, ValidationContext validationContext)
        {
            // The action list is fetched again on every call; nothing is cached on the provider.
            var availableActions = _actionService.GetActions(true, true);
            var action = availableActions.FirstOrDefault(a => a.TechnicalName == model.Name);

            // No definition matches the item's Name, so there is nothing to check against and the
            // result is empty.
            if (action == null)
            {
                return Array.Empty<ValidationResult>();
            }

            var validationResults = new List<ValidationResult>();

            // The action-level check runs first, then the property checks in the definition's
            // property order, so results appear in that same order.
            RunValidation<FlowActionInfo, IValidator>(_validators, v => validationResults.AddRange(v.Validate(action, model, validationContext.ChangeScope(action, Resolver))));
            foreach (var actionPropInfo in action.Properties)
            {
                RunValidation<FlowActionPropertyInfo, IValidator>(_validators, v => validationResults.AddRange(v.Validate(actionPropInfo, model, validationContext.ChangeScope(actionPropInfo, Resolver))));
            }

            return validationResults;
        }
    }
}
