/*
 * Declares deletion in two calls: one evaluates a request into results grouped by entity, the
 * other starts the deletion as an asynchronous operation and returns its start result.
 */
using Valnonex.Contracts.Common;

namespace Valnonex.Pandora.Contracts.DeleteEntity
{
    public interface IObjectDeletionManager
    {
        DeleteEvaluationResultGroupedByEntity EvaluateDeleteObjects(EvaluateDeleteObjectsRequest evaluateDeleteRequest);
        StartAsyncOperationResult RunDeleteOperationAsync(DeleteEntityObjectsRequest deleteRequest);
    }
}
