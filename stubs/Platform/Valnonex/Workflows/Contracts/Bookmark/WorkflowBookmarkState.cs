// Stand-in for the application platform: the state of a workflow bookmark (a point where a workflow waits for input).
using System.Runtime.Serialization;

namespace Valnonex.Workflows.Contracts.Bookmark
{
    [DataContract]
    public enum WorkflowBookmarkState
    {
        [EnumMember] Open = 0,
        [EnumMember] Closed = 1,
        [EnumMember] Cancelled = 2,
        [EnumMember] Resumed = 3,
        [EnumMember] Terminated = 4
    }
}
