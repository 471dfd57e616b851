/*
 * Validates one action property, given as its technical name in the string model. It reads the
 * current flow action from the context item "FlowAction" and finds that action's definition among
 * the available actions. It then picks the definition's property whose technical name equals the
 * model and runs the resolved validator on it, using a context rescoped to that property.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Validation;
using Valnonex.DWP.Workflows.Contracts.Document;
using Valnonex.DWP.Workflows.Contracts.Persistence;
using Valnonex.DWP.Workflows.Contracts.Schema;
using Valnonex.DWP.Workflows.Contracts.Services;
using Valnonex.Hosting.Contracts;

namespace Valnonex.DWP.Workflows.BizLogic.Validation
{
    public class FlowActionPropertyValidatorProvider : ValidatorModelProviderBase<string>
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

        public FlowActionPropertyValidatorProvider(IDependencyResolver resolver, IFlowActionService actionService) : base(resolver)
        {
            _actionService = actionService;
            // The single validator comes from the container. RunValidation compares the first
            // generic argument of each validator's base class with FlowActionPropertyInfo, so the
            // validator runs only if its concrete type derives from a generic base closed over
            // that type.
            _validators = new List<IValidator>(1)
            {
                resolver.Get<IValidator<FlowActionPropertyInfo>>()
            };
        }

        /// <summary>
        /// Validates the specified action property.
        /// </summary>
        /// <param name="model">The action property.</param>
        /// <param name="validationContext">The validation context.</param>
        /// <returns>IEnumerable&lt;ValidationResult&gt;.</returns>
        public override IEnumerable<ValidationResult> Validate(string model, ValidationContext validationContext)
        {
            var validationResults = new List<ValidationResult>();
            var availableActions = _actionService.GetActions(true, true);
            // If the item is missing or is not a FlowActivityItem, targetAction is null. The name
            // comparison then uses null, and only a definition with a null TechnicalName would
            // match.
            validationContext.Items.TryGetValue("FlowAction", out var action);
            var targetAction = action as FlowActivityItem;
            var actionInfo = availableActions.FirstOrDefault(a => a.TechnicalName == targetAction?.Name);
            // When no action definition matched, actionInfo is null and property stays null. When
            // several properties share the technical name, the first one wins.
            var property = actionInfo?.Properties.FirstOrDefault(x => x.TechnicalName == model);

            RunValidation<FlowActionPropertyInfo, IValidator>(_validators, v => validationResults.AddRange(v.Validate(property, targetAction, validationContext.ChangeScope(property, Resolver))));
            return validationResults;
        }
    }
}
