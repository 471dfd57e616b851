/*
 * Checks an if/else activity for a Then branch and a usable Condition input, adding one localized
 * error for each missing part. It then appends the results of the general flow action validator
 * for the same activity. Every check runs regardless of earlier failures, so a single activity can
 * report several errors at once.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Validation;
using Valnonex.DWP.Workflows.Contracts.Document.ActivityItems;
using Valnonex.DWP.Workflows.Contracts.Services;
using Valnonex.DWP.Workflows.Contracts.Transformation.Placeholders;
using Valnonex.Hosting.Contracts;

namespace Valnonex.DWP.Workflows.BizLogic.Validation.Validators.DerivedActivitiesValidators
{
    public class IfElseActivityValidatorProvider : ValidatorModelProviderBase<IfElseFlowActivityItem>
    {
        private readonly IFlowActionService documentActionService;
        public IfElseActivityValidatorProvider(IDependencyResolver resolver, IFlowActionService actionService) : base(resolver)
        {
            documentActionService = actionService;
        }

        public override IEnumerable<ValidationResult> Validate(IfElseFlowActivityItem model, ValidationContext validationContext)
        {
            List<ValidationResult> validationResults = new List<ValidationResult>();
            // Only a null Then is flagged at this step.
            if (model.Then == null)
            {
                validationResults.Add(new DocumentActionValidationResult(model.Id, "", LocalizationService.LocalizeString(ValidationMessages.ThenActionRequired)));
            }

            // The Condition input's value is turned into text and parsed as a value placeholder.
            // Each of these leads to the ConditionRequired error: null Inputs, no Condition key
            // (FirstOrDefault then returns a default pair with a null Value), a null value, or a
            // string for which GetValuePlaceholder returns null.
            ValuePlaceholder condition = model.Inputs?.FirstOrDefault(x => x.Key == "Condition").Value?.ToString().GetValuePlaceholder();
            if (condition == null)
            {
                validationResults.Add(new DocumentActionValidationResult(model.Id, "", LocalizationService.LocalizeString(ValidationMessages.ConditionRequired)));
            }

            // Built on each call from the base class resolver and the injected flow action
            // service; its results are added after the if/else errors.
            IEnumerable<ValidationResult> actionValidationResult = new FlowActionValidatorProvider(Resolver, documentActionService).Validate(model, validationContext);
            validationResults.AddRange(actionValidationResult);

            return validationResults;
        }
    }
}
