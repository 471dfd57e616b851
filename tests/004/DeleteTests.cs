using System.Collections.Generic;
using System.Linq;
using Valnonex.BizLogic.Client;
using Valnonex.BizLogic.Client.CascadeDelete;
using Valnonex.Common;
using Valnonex.DWP.Workflows.BizLogic.Delete;
using Valnonex.DWP.Workflows.Persistence.Entities;
using Xunit;

namespace Valnonex.Tests.Part004
{
    public class DeleteTests : Part004Fixture
    {
        private static List<DeleteObjectInfo> Objects(params System.Guid[] ids) => ids.Select(id => new DeleteObjectInfo { Id = id }).ToList();

        // job 14: a workflow step used by the latest released version of a workflow cannot be deleted
        [Fact]
        public void A_step_used_by_a_released_workflow_is_not_deleted()
        {
            var behavior = (DeleteFlowActionBehavior)Container.Activate(typeof(DeleteFlowActionBehavior));
            var related = behavior.GetRelatedObjects(Objects(T1));
            Assert.Equal(Id("8f10", 1), related.Single().Id);
            Assert.Equal(FlowFragment.TypeId, related.Single().TypeId);
            Assert.Equal(MessageType.Warning, behavior.GetMessageType(Objects(T1)));
            var ex = Assert.Throws<PandoraException>(() => behavior.BeforeDelete(new DeleteObjectsOperationExecutionContext(Objects(T1))));
            Assert.Contains("cannot be deleted", ex.Message);

            Assert.Empty(behavior.GetRelatedObjects(Objects(S1)));
            Assert.Equal(MessageType.Information, behavior.GetMessageType(Objects(S1)));
        }
    }
}
