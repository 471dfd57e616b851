// Stand-in for the application platform: a scope in which the thread runs under the invariant culture.
using System;

namespace Valnonex.Persistence.Contracts
{
    public interface IInvariantCultureContext : IDisposable
    {
    }
}
