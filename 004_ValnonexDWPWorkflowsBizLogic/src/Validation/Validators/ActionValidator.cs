/*
 * Validates a flow action definition against the values set on an activity: each required group of
 * properties must have at least one property with a value. Properties are grouped by their
 * RequiredGroup name. Each group with no filled property produces one validation error that lists
 * the group's property titles. The check runs only when the model passed in is a FlowActivityItem;
 * otherwise no errors are returned, and that includes the public overload, which passes a null
 * model.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Valnonex.DWP.Workflows.BizLogic.Extensions;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Validation;
using Valnonex.DWP.Workflows.Contracts.Document;
using Valnonex.DWP.Workflows.Contracts.Services;

namespace Valnonex.DWP.Workflows.BizLogic.Validation.Validators
{
    public class ActionValidator : AbstractValidator<FlowActionInfo>
    {
        private readonly ILocalizationService localizationService;

        public ActionValidator(ILocalizationService localizationService)
        {
            this.localizationService = localizationService;
        }

        public override IEnumerable<ValidationResult> Validate(FlowActionInfo instance, ValidationContext validationContext) => Validate(instance, null, validationContext);

        protected override IEnumerable<ValidationResult> Validate(FlowActionInfo instance, object model, ValidationContext validationContext)
        {
            FlowActivityItem activityItem = model as FlowActivityItem;

            if (activityItem != null && !ValidRequiredGroups(activityItem, instance, out List<ValidationResult> validationResults))
            {
                return validationResults;
            }

            return new List<ValidationResult>();
        }

        private bool ValidRequiredGroups(FlowActionItemBase actionModel, FlowActionInfo action, out List<ValidationResult> validationResults)
        {
            // Properties with a null or empty RequiredGroup belong to no group and are never
            // required.
            IEnumerable<FlowActionPropertyInfo> groupedProperties = action.Properties.Where(p => !p.RequiredGroup.IsNullOrEmpty());

            var requiredGroups = groupedProperties.GroupBy(
                p => p.RequiredGroup,
                p => p,
                (key, g) => new { Key = key, Properties = g.ToList() });

            // Example: properties A and B in group G, with neither set on the action model, give
            // one error whose message receives "A,B". If either is set, G passes. Each error is
            // attached to the activity's id with an empty member name.
            validationResults = requiredGroups
                .Where(requiredGroupItem => !requiredGroupItem.Properties.Any(prop => actionModel.ContainsPropertyValue(prop.TechnicalName)))
                .Select(requiredGroupItem => string.Join(",", requiredGroupItem.Properties.Select(s => s.Title)))
                .Select(requiredGroupTitles => new DocumentActionValidationResult(actionModel.Id, "", localizationService.LocalizeString(ValidationMessages.NoRequiredGroupValues, requiredGroupTitles)))
                .ToList<ValidationResult>();

            // True only when no group failed; the out list is then empty.
            return validationResults.Count == 0;
        }
    }
}
