// Stand-in for the application platform: the business logic security scope (nested scopes counted on the logical thread); callers in many namespaces name it unqualified.
using System.Threading;
using Valnonex.Persistence.Contracts;

namespace Valnonex
{
    public class BizLogicSecurityContext : IBizLogicSecurityContext
    {
        private static readonly AsyncLocal<int> Depth = new AsyncLocal<int>();
        private bool _disposed;

        public BizLogicSecurityContext()
        {
            Depth.Value = Depth.Value + 1;
        }

        /// <summary>True while a scope is open on this logical thread.</summary>
        public static bool IsActive => Depth.Value > 0;

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            Depth.Value = Depth.Value - 1;
        }
    }
}
