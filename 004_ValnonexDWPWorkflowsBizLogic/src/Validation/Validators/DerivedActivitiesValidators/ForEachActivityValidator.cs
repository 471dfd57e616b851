/*
 * Checks a for-each activity. A missing loop start adds an ActionRequired error for the activity.
 * The activity is then also run through the general flow action validator, and both sets of
 * results are merged. The loop error therefore does not stop the action checks.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Validation;
using Valnonex.DWP.Workflows.Contracts.Document.ActivityItems;
using Valnonex.DWP.Workflows.Contracts.Services;
using Valnonex.DWP.Workflows.BizLogic.Extensions;
using Valnonex.Hosting.Contracts;

namespace Valnonex.DWP.Workflows.BizLogic.Validation.Validators.DerivedActivitiesValidators
{
	/// <summary>
	/// Validate a flow's for each activity
	/// </summary>
	public class ForEachActivityValidator : ValidatorModelProviderBase<ForEachActivityItem>
	{
        private readonly IFlowActionService documentActionService;

		public ForEachActivityValidator(IDependencyResolver resolver, IFlowActionService actionService) : base(resolver)
		{
			documentActionService = actionService;
		}

		public override IEnumerable<ValidationResult> Validate(ForEachActivityItem model, ValidationContext validationContext)
        {
            List<ValidationResult> validationResults = new List<ValidationResult>();

            // An unset or empty LoopStart counts as missing.
            if (model.LoopStart.IsNullOrEmpty())
            {               
                validationResults.Add(new DocumentActionValidationResult(model.Id, "", LocalizationService.LocalizeString(ValidationMessages.ActionRequired)));
            }

            // A new FlowActionValidatorProvider is built on each call from the base class resolver
            // and the injected flow action service.
            IEnumerable<ValidationResult> actionValidationResult = new FlowActionValidatorProvider(Resolver, documentActionService).Validate(model, validationContext);
            validationResults.AddRange(actionValidationResult);

            return validationResults;
        }
	}
}
