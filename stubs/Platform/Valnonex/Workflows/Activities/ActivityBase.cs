// Stand-in for the application platform (workflow activity runtime): the base of the module activities, with the
// arguments the designer adds at release (WF4 type: compiles here, does not run on Mono).
using System.Activities;
using System.Collections.Generic;

namespace Valnonex.Workflows.Activities
{
    public abstract class ActivityBase : NativeActivity
    {
        /// <summary>Arguments keyed by name that the activity's expressions read (added when the workflow is built).</summary>
        public IDictionary<string, InArgument> InternalArguments { get; } = new Dictionary<string, InArgument>();

        protected override void Execute(NativeActivityContext context)
        {
        }
    }
}
