// Stand-in for the application platform: one step the workflow engine recorded for a process.
using System;

namespace Valnonex.Workflows.Contracts.Process
{
    public class ProcessStepRecord
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Summary { get; set; }
        /// <summary>The visual step the step belongs to (empty: none).</summary>
        public Guid VisualStep { get; set; }
        public DateTime Start { get; set; }
        /// <summary>DateTime.MinValue while the step runs.</summary>
        public DateTime End { get; set; }
    }
}
