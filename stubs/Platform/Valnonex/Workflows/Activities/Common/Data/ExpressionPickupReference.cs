// Stand-in for the application platform (workflow activity runtime).
using System.Activities;
namespace Valnonex.Workflows.Activities.Common.Data
{
    public class ExpressionPickupReference : PickupReference
    {
        public string Expression { get; set; }
        public string ArgumentKey { get; set; }
        public Argument Argument { get; set; }

        public override string ToString() => Expression;
    }
}
