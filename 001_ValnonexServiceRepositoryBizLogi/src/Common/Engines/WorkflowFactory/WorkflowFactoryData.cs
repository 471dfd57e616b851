using System;

namespace Valnonex.ServiceRepository.Common.Engines.WorkflowFactory
{
    /// <summary>
    /// Activation parameters of a scheduled workflow start: which workflow to run. Stored
    /// binary-serialized with the activation.
    /// </summary>
    [Serializable]
    public class WorkflowFactoryData
    {
        public Guid WorkflowId { get; set; }

        public string WorkflowName { get; set; }
    }
}
