// Stand-in for the application platform: an object an action (workflow) was started for.
using System;

namespace Valnonex.Workflows.Contracts
{
    public class ObjectActionContext
    {
        /// <summary>The object ID.</summary>
        public Guid ID { get; set; }
        /// <summary>The object's type (configuration item) ID.</summary>
        public Guid CI { get; set; }
        public DateTime Created { get; set; }
        /// <summary>The user who started the action.</summary>
        public object User { get; set; }
    }
}
