// Stand-in for the application platform: one tracking event the workflow worker recorded for an instance.
using System;
using System.Collections.Generic;

namespace Valnonex.Workflows.Contracts.Monitoring
{
    public class WorkflowEventRecord
    {
        public long RecordNumber { get; set; }
        public DateTime TimeCreated { get; set; }
        public WorkflowEventState State { get; set; }
        public string ActivityId { get; set; }
        public string ActivityName { get; set; }
        public WorkflowEventType EventType { get; set; }
        public string FaultSrcId { get; set; }
        public string Exception { get; set; }
        public string Fault { get; set; }
        public List<WorkflowVariableRecord> Variables { get; set; }
    }
}
