/*
 * Finds the flow tied to a XAML component, and tries to unlink one, reporting the outcome as a
 * bool.
 */
using Valnonex.ServiceRepository.BizLogic.Persistence;
using System;

namespace Valnonex.ServiceRepository.BizLogic.Components.Repositories
{
    public interface IFlowComponentRepository
    {
        FlowComponentInfo GetFlowByXaml(Guid componentId);
        bool TryUnlinkFlowFromXaml(Guid xamlId);
    }
}
