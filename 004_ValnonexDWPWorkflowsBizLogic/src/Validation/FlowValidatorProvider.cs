/*
 * Validates a whole flow document by asking the factory for a provider for each action and then
 * for the trigger, and concatenating their results. Action results come first, in the order of
 * model.Actions, followed by trigger results. The incoming validation context is passed to every
 * provider unchanged.
 */
using Valnonex.DWP.Workflows.Contracts.DataContracts.Validation;
using Valnonex.DWP.Workflows.Contracts.Document;
using Valnonex.Hosting.Contracts;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Valnonex.DWP.Workflows.BizLogic.Validation
{
    public class FlowValidatorProvider : ValidatorModelProviderBase<FlowDocumentModel>
    {
        /// <summary>
        /// The validator model provider factory
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly IValidatorModelProviderFactory _validatorModelProviderFactory;

        public FlowValidatorProvider(IDependencyResolver resolver, IValidatorModelProviderFactory validatorModelProviderFactory) : base(resolver)
        {
            _validatorModelProviderFactory = validatorModelProviderFactory;
        }

        /// <summary>
        /// Validates the specified model.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="validationContext">The validation context.</param>
        /// <returns>IEnumerable&lt;ValidationResult&gt;.</returns>
        public override IEnumerable<ValidationResult> Validate(FlowDocumentModel model, ValidationContext validationContext)
        {
            var validationResults = new List<ValidationResult>();
            foreach (var action in model.Actions)
            {
                // A provider is created per action, so each action may get a different provider,
                // chosen by the factory from the action and the document.
                var validator = _validatorModelProviderFactory.Create(action, model);
                validationResults.AddRange(validator.Validate(action, validationContext));
            }

            // The trigger is optional; without one, only the action results are returned.
            if (model.Trigger == null)
            {
                return validationResults;
            }
            var triggerValidator = _validatorModelProviderFactory.Create(model.Trigger, model);
            validationResults.AddRange(triggerValidator.Validate(model.Trigger, validationContext));

            return validationResults;
        }
    }
}
