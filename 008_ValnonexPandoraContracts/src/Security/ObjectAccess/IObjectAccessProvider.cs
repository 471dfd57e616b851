/*
 * Declares access checks for a user over a batch of objects, returning an array of results.
 */
using System;

namespace Valnonex.Pandora.Contracts.Security.ObjectAccess
{
    public interface IObjectAccessProvider
    {
        CheckAccessResult[] CheckAccess(Guid userId, CheckAccessObject[] objects);
    }
}
