/*
 * Declares how a condition expression member becomes display strings, using the flow document and
 * the action property it belongs to.
 */
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.Document;
using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes.Conditional.Function;

namespace Valnonex.DWP.Workflows.BizLogic.Schema
{
    public interface IConditionDisplayValueExtractor
    {
        string[] GetDisplayValue(ExpressionValueMember conditionMember, FlowDocumentModel flowDocumentModel, FlowActionPropertyInfo flowActionPropertyInfo);
    }
}
