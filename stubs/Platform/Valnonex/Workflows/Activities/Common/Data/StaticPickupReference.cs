// Stand-in for the application platform (workflow activity runtime).
namespace Valnonex.Workflows.Activities.Common.Data
{
    public class StaticPickupReference : PickupReference
    {
        public object Value { get; set; }
        public string DisplayString { get; set; }

        public override string ToString() => DisplayString;
    }
}
