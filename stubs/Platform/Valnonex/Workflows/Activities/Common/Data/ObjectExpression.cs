// Stand-in for the application platform (workflow activity runtime).
using System;
using System.Collections.Generic;
namespace Valnonex.Workflows.Activities.Common.Data
{
    /// <summary>
    /// An ASQL filter template with named parameters (@Name); each parameter's value comes from a
    /// workflow argument named ParametersPrefix + "_" + Name.
    /// </summary>
    public class ObjectExpression
    {
        public ObjectExpression()
        {
        }

        public ObjectExpression(string parametersPrefix)
        {
            ParametersPrefix = parametersPrefix;
        }

        public string ExpressionTemplate { get; set; }

        public string ParametersPrefix { get; set; }

        /// <summary>Id of the data definition the filter applies to.</summary>
        public Guid SchemaEntityId { get; set; }

        public List<ObjectExpressionParameter> Parameters { get; set; } = new List<ObjectExpressionParameter>();

        public override string ToString() => ExpressionTemplate;
    }
}
