// Stand-in for the application platform: what the engine needs to create a bookmark for a waiting workflow process.
using System;

namespace Valnonex.Workflows.Contracts.Bookmark
{
    public class CreateWorkflowBookmarkInfo
    {
        public Guid WorkflowProcessInstanceId { get; set; }
        public string Key { get; set; }
        public string Summary { get; set; }
        public string Description { get; set; }
        public string SchemaType { get; set; }
        public Guid ExternalObjectId { get; set; }
        public string ExternalSystemUrl { get; set; }
    }
}
