// Stand-in for the application platform (compliance rules): the settings of the start-workflow action.
namespace talnerex.SPS.ComplianceRules.Actions.StartWorkflow
{
    public class StartWorkflowTemplate
    {
        public string WorkflowName { get; set; }
    }
}
