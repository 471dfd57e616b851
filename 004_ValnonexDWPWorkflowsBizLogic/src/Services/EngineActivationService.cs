/*
 * Enables, disables or deletes the engine activation that belongs to a flow's schedule trigger.
 * Each operation builds the activation name from the flow info, looks up the activation id by that
 * name, and does nothing when the lookup returns Guid.Empty. Enable and disable go through the
 * engine service with a one-element id array, while removal deletes through the activation adapter
 * directly.
 */
using System;
using Valnonex.DWP.Workflows.BizLogic.PostReleaseActions;
using Valnonex.DWP.Workflows.Contracts.DataContracts;
using Valnonex.DWP.Workflows.Contracts.Services;
using Valnonex.Engines.Contracts.Services;

namespace Valnonex.DWP.Workflows.BizLogic.Services
{
    using talnerex.SPS.Engines.Activation;

    public class EngineActivationService : IEngineActivationService
    {
        private readonly IEngineService engineService;

        public EngineActivationService(IEngineService engineService)
        {
            this.engineService = engineService;
        }

        public void EnableEngineActivation(FlowInfo flowInfo)
        {
            Guid activationId = GetActivationIdByName(flowInfo);
            if (activationId != Guid.Empty)
            {
                engineService.EnableActivations(new[] {activationId});
            }
        }

        private static Guid GetActivationIdByName(FlowInfo flowInfo)
        {
            // Builds the name with the schedule trigger post-release action's GetActivationName,
            // so the lookup matches activations named by that same builder.
            return ActivationAdapter.GetActivationIdByName(ScheduleTriggerPostReleaseAction.GetActivationName(flowInfo));
        }

        public void DisableEngineActivation(FlowInfo flowInfo)
        {
            Guid activationId = GetActivationIdByName(flowInfo);
            if (activationId != Guid.Empty)
            {
                engineService.DisableActivations(new[] {activationId});
            }
        }

        public void RemoveEngineActivation(FlowInfo flowInfo)
        {
            Guid activationId = GetActivationIdByName(flowInfo);
            if (activationId != Guid.Empty)
            {
                ActivationAdapter.DeleteActivation(activationId);
            }
        }
    }
}
