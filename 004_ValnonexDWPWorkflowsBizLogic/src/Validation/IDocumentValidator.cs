using System.Collections.Generic;

using Valnonex.DWP.Workflows.Contracts.DataContracts.Validation;
using Valnonex.DWP.Workflows.Contracts.Document;

namespace Valnonex.DWP.Workflows.BizLogic.Validation
{
	/// <summary>
	/// Document-level validation. An empty result means the document passed; a non-empty result
	/// lists the errors found.
	/// </summary>
	public interface IDocumentValidator
    {
		/// <summary>
		/// Validate the specified document according to given context.
		/// </summary>
		/// <param Name="context">Validation context.</param>
		/// <returns>List of validation errors if occurred, empty list otherwise.</returns>
		IEnumerable<IDocumentValidationResult> Validate(DocumentValidationContext context);
	}
}
