// Stand-in for the application platform: an input argument handed to the workflow engine.
namespace Valnonex.Workflows.Contracts
{
    public interface IWorkflowArgument
    {
        string Name { get; }
        object Value { get; }
    }
}
