/*
 * Converts a static object value into a VisualizationStep with display text and the step's 1-based
 * position among the document's actions that contain the property. A value that parses as a Guid
 * is looked up in the localization repository, and any other value is shown as its own string. An
 * unparsable value or a missing localization yields no step. The position lookup requires Context
 * to be a DocumentContext.
 */
using Valnonex.DWP.Workflows.Contracts;
using Valnonex.DWP.Workflows.Contracts.Document;
using Valnonex.DWP.Workflows.Contracts.Document.Context;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.Persistence;
using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes;
using Valnonex.DWP.Workflows.Contracts.Xaml.Transformation;
using Valnonex.Workflows.Activities.Common.Data;
using System;
using System.Linq;

namespace Valnonex.DWP.Workflows.BizLogic.ValueTransformation.Transformers.Custom
{
    public class VisualStepTransformer : AbstractValueTransformer<VisualizationStep>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly IFlowLocalizationRepository _localizationRepository;

        public VisualStepTransformer(IFlowLocalizationRepository localizationRepository)
        {
            _localizationRepository = localizationRepository;
        }

        public override VisualizationStep Transform(IValueType valueType, ActivityPropertyInfo propertyInfo, String actionId = null)
        {
            // The position is computed before the value type is checked, so the Context cast runs
            // even when the value turns out to be unusable.
            var actionPosition = GetProcessStepActionPosition(propertyInfo.TechnicalName, actionId);

            var valueTypeValue = valueType as StaticObjectValueType;

            if (valueTypeValue == null) return default(VisualizationStep);

            // A new Guid is generated on every call, so transforming the same value twice gives
            // steps with different Ids.
            var visuazlizationStepId = Guid.NewGuid();

            // Example: the value "Review" does not parse, so the step's DisplayString is "Review"
            // and no localization lookup is made.
            if (!Guid.TryParse(valueTypeValue.Value.ToString(), out var localizationId))
            {
                return new VisualizationStep
                {
                    DisplayString = valueTypeValue.Value.ToString(),
                    Id = visuazlizationStepId,
                    Position = actionPosition
                };
            }

            var localization = _localizationRepository.GetLocalization(localizationId);

            // A Guid that has no localization, or whose localization has an empty value, returns
            // the default instead of falling back to the raw string.
            if (!string.IsNullOrEmpty(localization?.Value))
            {
                return new VisualizationStep
                {
                    DisplayString = localization.Value,
                    Id = visuazlizationStepId,
                    Position = actionPosition
                };
            }

            return default(VisualizationStep);
        }

        private int GetProcessStepActionPosition(string processStepTechnicalName, string actionId)
        {
            // The direct cast throws InvalidCastException if Context is not a DocumentContext.
            var document = ((DocumentContext)Context).Document;

            // The index counts only actions containing the property. Example: with actions A, B
            // and C where only A and C contain it, A is position 1 and C is position 2.
            var actionPosition = document?.Actions.Where(a => a.ContainsProperty(processStepTechnicalName)).Select((FlowActivityItem action, int index) => new {
                Index = index + 1, // Action position starts at 1
                Action = action 
            } ).ToList();
            // SingleOrDefault throws if two matching actions share the Id. The method returns -1
            // when there is no document or no entry matches actionId.
            return actionPosition?.SingleOrDefault(a => a.Action.Id.Equals(actionId))?.Index ?? -1;
        }
    }
}
