// Stand-in for the application platform.
using System;

namespace Valnonex.Contracts.Common
{
    /// <summary>Handle of a started background operation.</summary>
    public class StartAsyncOperationResult
    {
        public Guid OperationId { get; set; }
    
        public string OperationName { get; set; }
    }
}
