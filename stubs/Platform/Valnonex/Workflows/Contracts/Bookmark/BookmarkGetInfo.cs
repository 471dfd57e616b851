// Stand-in for the application platform: a bookmark as listed for a workflow instance.
using System;
using System.Runtime.Serialization;

namespace Valnonex.Workflows.Contracts.Bookmark
{
    [DataContract]
    public class BookmarkGetInfo
    {
        [DataMember] public Guid Id { get; set; }
        [DataMember] public string Key { get; set; }
        [DataMember] public string Summary { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public WorkflowBookmarkState State { get; set; }
        [DataMember] public Guid ExternalObjectId { get; set; }
        [DataMember] public DateTime Created { get; set; }
    }
}
