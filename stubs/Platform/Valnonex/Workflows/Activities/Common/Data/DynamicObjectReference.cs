// Stand-in for the application platform (workflow activity runtime).
namespace Valnonex.Workflows.Activities.Common.Data
{
    /// <summary>Objects reached through an expression from the base object, optionally filtered.</summary>
    public class DynamicObjectReference : QueryObjectReference
    {
        public string BaseObjectExpression { get; set; }

        public override string ToString() => BaseObjectExpression;
    }
}
