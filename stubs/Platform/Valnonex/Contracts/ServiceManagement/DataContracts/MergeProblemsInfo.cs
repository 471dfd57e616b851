// Stand-in for the application platform: problems to merge into a target problem.
using System;

namespace Valnonex.Contracts.ServiceManagement.DataContracts
{
    public class MergeProblemsInfo
    {
        public Guid TargetObjectId { get; set; }
        public Guid[] ObjectIds { get; set; }
    }
}
