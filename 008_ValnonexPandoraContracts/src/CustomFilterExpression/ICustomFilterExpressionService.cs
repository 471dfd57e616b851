/*
 * Declares a lookup of a filter expression by Guid and a Try-style lookup of the entity by a
 * string id, which hands back an out result.
 */
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Contracts.CustomFilterExpression
{
    public interface ICustomFilterExpressionService
    {
        string GetFilterExpression(System.Guid id);

        bool TryGetCustomFilterEntityById(string id, out CustomFilterExpressionEntity customFilterEntity);
    }
}
