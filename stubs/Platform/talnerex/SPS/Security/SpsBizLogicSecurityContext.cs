// Stand-in for the application platform: lets business logic read and write past row security until disposed (the stand-in data layer has no row security, so it only marks the scope).
using System;

namespace talnerex.SPS.Security
{
    public class SpsBizLogicSecurityContext : IDisposable
    {
        [ThreadStatic]
        private static int _depth;

        public SpsBizLogicSecurityContext()
        {
            _depth++;
        }

        /// <summary>True inside a business-logic security scope on this thread.</summary>
        public static bool IsActive => _depth > 0;

        public void Dispose()
        {
            if (_depth > 0) _depth--;
        }
    }
}
