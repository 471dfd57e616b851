// Stand-in for the application platform: an action (task) the user runs on selected objects.
namespace talnerex.SPS.BizLayer.Client.Tasks
{
    public class Task
    {
        public Task(object dataContext)
        {
            DataContext = dataContext;
        }

        /// <summary>What the task runs on (for generic actions a <see cref="Contexts.GenericContext"/>).</summary>
        public object DataContext { get; }
    }
}
