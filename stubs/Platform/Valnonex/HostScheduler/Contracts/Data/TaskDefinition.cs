// Stand-in for the application platform (scheduler): one task of an activation: the engine, its parameters and worker.
using System;

namespace Valnonex.HostScheduler.Contracts.Data
{
    [Serializable]
    public class TaskDefinition
    {
        public Guid EngineID { get; set; }
        public object ActivationParms { get; set; }
        public string WorkerType { get; set; }
    }
}
