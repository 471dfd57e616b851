/*
 * Declares how the display text for a dynamic object value is computed, given the flow document
 * and the action property holding it.
 */
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.Document;
using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes;

namespace Valnonex.DWP.Workflows.BizLogic.Services
{
    public interface IDisplayValueCalculatorService
    {
        string GetDisplayValue(FlowDocumentModel document, DynamicObjectValueType dynamicValue, FlowActionPropertyInfo actionProperty);
    }
}
