/*
 * Checks a parallel activity, which needs at least one parallel action head. An empty list adds a
 * ParallelActionRequired error, and the general flow action validator's results are appended after
 * it. The two checks are independent, so both kinds of error can be returned together.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Validation;
using Valnonex.DWP.Workflows.Contracts.Document.ActivityItems;
using Valnonex.DWP.Workflows.Contracts.Services;
using Valnonex.Hosting.Contracts;

namespace Valnonex.DWP.Workflows.BizLogic.Validation.Validators.DerivedActivitiesValidators
{
    public class ParallelActivityValidator : ValidatorModelProviderBase<ParallelFlowActivityItem>
    {
        private readonly IFlowActionService documentActionService;

        public ParallelActivityValidator(IDependencyResolver resolver, IFlowActionService actionService) : base(resolver)
        {
            documentActionService = actionService;
        }

        public override IEnumerable<ValidationResult> Validate(ParallelFlowActivityItem model, ValidationContext validationContext)
        {
            List<ValidationResult> validationResults = new List<ValidationResult>();

            // ParallelActionHeads must be non-null here, because Count is read without a null
            // check.
            if (model.ParallelActionHeads.Count == 0)
            {
                validationResults.Add(new DocumentActionValidationResult(model.Id, "", LocalizationService.LocalizeString(ValidationMessages.ParallelActionRequired)));
            }

            // Built on each call from the resolver kept by the base class and the injected flow
            // action service.
            IEnumerable<ValidationResult> actionValidationResult = new FlowActionValidatorProvider(Resolver, documentActionService).Validate(model, validationContext);
            validationResults.AddRange(actionValidationResult);

            return validationResults;
        }
    }
}
