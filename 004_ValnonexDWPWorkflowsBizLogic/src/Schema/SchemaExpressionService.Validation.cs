using System.Collections.Generic;

namespace Valnonex.DWP.Workflows.BizLogic.Schema
{
    public partial class SchemaExpressionService
    {
        /// <summary>
        /// Checks that the expression can be read from the entity (the schema runs it as a column); when it cannot,
        /// the result names the expression (its display text) and the expected type.
        /// </summary>
        public bool ValidateExpression(string entityName, string expression, string targetName, string displayValue, out IList<string> validationResults)
        {
            validationResults = new List<string>();
            var result = _schemaService.ValidateColumns(entityName, expression);
            if (!result.IsValid)
            {
                validationResults.Add(GetErrorMessage(string.IsNullOrEmpty(displayValue) ? expression : displayValue, targetName));
            }
            return validationResults.Count == 0;
        }
    }
}
