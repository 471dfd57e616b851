// Stand-in for the application platform (workflow activity runtime).
using System;
namespace Valnonex.Workflows.Activities.Common.Data
{
    /// <summary>A step of a workflow's progress visualization, as an activity argument value.</summary>
    public struct VisualizationStep
    {
        public Guid Id { get; set; }

        public string DisplayString { get; set; }

        public int Position { get; set; }

        public override string ToString() => DisplayString;
    }
}
