// Stand-in for the application platform (workflow activity runtime): an object read by a workflow step.
using System;

namespace Valnonex.Workflows.Activities
{
    public class FlowObject
    {
        public Guid ID { get; set; }
    }
}
