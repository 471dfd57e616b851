/*
 * Checks an expression built by the AsqlExpressionBuilder base before the designer accepts it.
 * Validate first makes sure every parameter name parsed from the expression text is declared in
 * Expression.Parameters. It then, unless told not to, sends the generated SQL to
 * SchemaMetadataClient.ValidateCondition for the expression's schema entity. Each failure path
 * sets ErrorMessage and returns false.
 */
using System;
using System.Linq;
using Valnonex.Workflows.Activities.Common.Data;
using System.Activities;
using Valnonex.Workflows.Activities.Design.Services;

namespace Valnonex.Workflows.Activities.Design.Components
{
    public class DesignerAsqlExpressionBuilder : AsqlExpressionBuilder
    {
        public DesignerAsqlExpressionBuilder(ObjectExpression expression)
            : base(expression)
        {
        }

        #region Validation
        private bool ValidateAsqlExpression()
        {
            // Get sql expression and send it to validation.
            string sqlExpression = this.GenerateExpression(null, null, null);

            // An empty generated expression counts as valid, and no service call is made.
            if (string.IsNullOrEmpty(sqlExpression))
            {
                return true;
            }

            var validationResult = SchemaMetadataClient.ValidateCondition(base.Expression.SchemaEntityId.ToString(), sqlExpression);
            // IsValid false means the validation call itself failed, so its error is reported.
            // Otherwise the returned result's own IsValid and ErrorMessage decide the outcome.
            if (!validationResult.IsValid)
            {
                this.ErrorMessage = validationResult.ErrorMessage;
                return false;
            }
            else
            {
                this.ErrorMessage = validationResult.Result.ErrorMessage;
                return validationResult.Result.IsValid;
            }
        }

        public bool Validate(bool validateAsqlExp = true)
        {
            var parameterNames = ParseParameters();
            if (this.Expression == null) return true;
            // Names are compared case-insensitively. Example: parsed {"Id", "code"} with declared
            // {"ID"} leaves {"code"}, which produces the error below.
            var errorParameters = parameterNames.Except(this.Expression.Parameters.Select(p => p.Name), StringComparer.CurrentCultureIgnoreCase).ToArray();
            if (errorParameters.Length > 0)
            {
                this.ErrorMessage = string.Format("Expression Parameter/-s ({0}) are not specified ", string.Join(", ", errorParameters));
                return false;
            }

            // Passing false keeps the check local and skips the server round trip.
            if (validateAsqlExp == true)
                return ValidateAsqlExpression();
            return true;
        }
        #endregion
    }
}
