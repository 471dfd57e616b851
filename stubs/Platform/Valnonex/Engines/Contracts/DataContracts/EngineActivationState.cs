// Stand-in for the application platform: how an engine activation (scheduled task) ended.
namespace Valnonex.Engines.Contracts.DataContracts
{
    public enum EngineActivationState
    {
        Success = 0,
        Failed = 1
    }
}
