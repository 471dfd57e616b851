// Stand-in for the application platform (workflow activity runtime).
namespace Valnonex.Workflows.Activities.Common.Data
{
    public class InputVariablePickupReference : PickupReference
    {
        public string Name { get; set; }
        public string ArgumentKey { get; set; }

        public override string ToString() => Name;
    }
}
