// Stand-in for the application platform.
namespace Valnonex.Workflows.Activities.Common.Managers
{
    public class WorkflowVariableManager
    {
    }
}
