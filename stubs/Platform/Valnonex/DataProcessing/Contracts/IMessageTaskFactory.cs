// Stand-in for the application platform: turns a message file of an inbox into a processing task.
namespace Valnonex.DataProcessing.Contracts
{
    public interface IMessageTaskFactory
    {
        void CreateTask(string messageFilePath);
    }
}
