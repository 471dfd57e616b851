// Stand-in for the application platform: lets business logic act past row security until disposed (the stand-in data layer has no row security, so it only marks the scope).
using System;

namespace Valnonex.BizLogic.Client
{
    public class BizLogicSecurityContext : IDisposable
    {
        private readonly talnerex.SPS.Security.SpsBizLogicSecurityContext _inner = new talnerex.SPS.Security.SpsBizLogicSecurityContext();

        public void Dispose() => _inner.Dispose();
    }
}
