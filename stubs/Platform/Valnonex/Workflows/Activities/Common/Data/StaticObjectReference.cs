// Stand-in for the application platform (workflow activity runtime).
using System;
namespace Valnonex.Workflows.Activities.Common.Data
{
    /// <summary>A fixed object chosen at design time.</summary>
    public class StaticObjectReference : ObjectReference
    {
        public Guid Id { get; set; }
        public string DisplayString { get; set; }

        public override string ToString() => DisplayString;
    }
}
