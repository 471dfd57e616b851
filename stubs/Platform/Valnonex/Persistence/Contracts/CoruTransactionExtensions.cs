// Stand-in for the application platform: runs work whose compliance rule events belong to one object (the stand-in has no rule engine, so it is a UI transaction).
using System;

namespace Valnonex.Persistence.Contracts
{
    public static class CoruTransactionExtensions
    {
        public static T RunInCoruTransaction<T>(this IDbProvider dbProvider, Func<T> func, Guid objectId, bool raiseEvents) => dbProvider.RunInUiTransaction(func);

        public static void RunInCoruTransaction(this IDbProvider dbProvider, Action action, Guid objectId, bool raiseEvents) => dbProvider.RunInUiTransaction(action);
    }
}
