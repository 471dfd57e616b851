// Stand-in for the application platform (workflow activity runtime).
namespace Valnonex.Workflows.Activities.Common.Data
{
    /// <summary>Objects held by a workflow variable (Expression is the variable name or expression).</summary>
    public class InputVariableObjectReference : ObjectReference
    {
        public string Expression { get; set; }
        public string ArgumentKey { get; set; }
        public bool IsExpression { get; set; }
        public bool IsMultiple { get; set; }

        public override string ToString() => Expression;
    }
}
