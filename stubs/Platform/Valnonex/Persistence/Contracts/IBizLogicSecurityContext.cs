// Stand-in for the application platform: a scope in which the business logic reads and writes without the caller's row security.
using System;

namespace Valnonex.Persistence.Contracts
{
    public interface IBizLogicSecurityContext : IDisposable
    {
    }
}
