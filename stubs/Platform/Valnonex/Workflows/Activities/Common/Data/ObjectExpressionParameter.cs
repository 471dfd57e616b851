// Stand-in for the application platform (workflow activity runtime).
using System;
using System.Collections.Generic;
namespace Valnonex.Workflows.Activities.Common.Data
{
    /// <summary>A parameter of an ObjectExpression and the variable, expression or objects that feed it.</summary>
    public class ObjectExpressionParameter
    {
        public string Name { get; set; }
        public string VariableName { get; set; }
        public Type VariableType { get; set; }
        public string TypeName { get; set; }
        public bool IsExpression { get; set; }
        public List<ObjectReference> ObjectReference { get; set; }
    }
}
