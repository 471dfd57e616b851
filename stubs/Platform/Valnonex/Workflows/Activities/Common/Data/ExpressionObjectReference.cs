// Stand-in for the application platform (workflow activity runtime).
using System.Activities;
namespace Valnonex.Workflows.Activities.Common.Data
{
    /// <summary>Objects given by an expression; its argument is kept under ArgumentKey.</summary>
    public class ExpressionObjectReference : ObjectReference
    {
        public string Expression { get; set; }
        public string ArgumentKey { get; set; }
        public bool IsMultiple { get; set; }
        public Argument Argument { get; set; }

        public override string ToString() => Expression;
    }
}
