// Stand-in for the application platform: a variable's value recorded with a tracking event.
namespace Valnonex.Workflows.Contracts.Monitoring
{
    public class WorkflowVariableRecord
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public object Value { get; set; }
        public string VariableType { get; set; }
    }
}
