// Stand-in for the application platform (scheduler): stores an activation (its schedules and tasks).
using Valnonex.HostScheduler.Contracts.Data;

namespace Valnonex.HostScheduler.Contracts.Activation
{
    public interface IEngineActivationCreator
    {
        void StoreActivation(ActivationDefinition activation, string parametersColumn);
    }
}
