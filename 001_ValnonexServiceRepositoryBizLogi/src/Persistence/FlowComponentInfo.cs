/*
 * Holds the ID, XamlWorkflow and ObjectId of one workflow row, as filled by
 * FlowComponentRepository through ProjectedAs; any of them may be null.
 */
using System;
using Valnonex.Common.DomainModel;

namespace Valnonex.ServiceRepository.BizLogic.Persistence
{
    public class FlowComponentInfo
    {
        public virtual Guid? ID { get; set; }
        public virtual Guid? XamlWorkflow { get; set; }
        public virtual Guid? ObjectId { get; set; }
    }
}
