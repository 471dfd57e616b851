// Stand-in for the application platform (compliance rules): the action that starts a workflow.
using System;

namespace talnerex.SPS.ComplianceRules.Actions.StartWorkflow
{
    public static class StartWorkflowAction
    {
        public static readonly Guid ActionId = new Guid("1f3c6d71-6a2b-4f43-9c0e-5a6b7c8d9e01");
    }
}
