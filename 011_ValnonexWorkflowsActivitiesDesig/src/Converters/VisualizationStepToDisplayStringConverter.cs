/*
 * Any other value falls back to ToString, and a null value comes out of the base Convert as an
 * empty string.
 */
using Valnonex.Workflows.Activities.Common.Data;

namespace Valnonex.Workflows.Activities.Design.Converters
{
    /// <summary>Shows the chosen visualization step's text.</summary>
    public class VisualizationStepToDisplayStringConverter : DisplayConverterBase
    {
        protected override string Display(object value)
        {
            return value is VisualizationStep step ? step.DisplayString : value?.ToString();
        }
    }
}
