// Stand-in for the application platform: the engine (scheduled job) service.
using System;

namespace Valnonex.Engines.Contracts.Services
{
    public interface IEngineService
    {
        /// <summary>Runs the activation once.</summary>
        void Activate(Guid activationId);

        void EnableActivations(Guid activationId);

        void DisableActivations(Guid activationId);

        void EnableActivations(Guid[] activationIds);

        void DisableActivations(Guid[] activationIds);
    }
}
