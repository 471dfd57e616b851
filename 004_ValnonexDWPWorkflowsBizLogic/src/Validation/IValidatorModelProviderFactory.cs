/*
 * Declares a factory that builds an IValidatorModelProvider for a target object within a given
 * flow document model.
 */
using Valnonex.DWP.Workflows.Contracts.DataContracts.Validation;
using Valnonex.DWP.Workflows.Contracts.Document;

namespace Valnonex.DWP.Workflows.BizLogic.Validation
{
	public interface IValidatorModelProviderFactory
	{
		IValidatorModelProvider Create(object target, FlowDocumentModel documentModel);
	}
}
