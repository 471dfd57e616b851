// Stand-in for the application platform: a worker the scheduler activates.
namespace Valnonex.Contracts.Common.Services
{
    public interface IActivatable
    {
        void Activate();
    }
}
