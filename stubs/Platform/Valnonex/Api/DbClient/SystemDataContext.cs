// Stand-in for the application platform: runs data access as the system user until disposed.
using System;
using System.Security.Principal;
using System.Threading;
using talnerex.SPS.Security;

namespace Valnonex.Api.DbClient
{
    public class SystemDataContext : IDisposable
    {
        private IPrincipal _previous;

        public SystemDataContext()
        {
            _previous = Thread.CurrentPrincipal;
            Thread.CurrentPrincipal = new SpsPrincipal(new SpsIdentity("SYSTEM", Guid.Empty, Guid.Empty, Guid.Empty, Guid.Empty), new string[0]);
        }

        public void Dispose()
        {
            if (_previous == null) return;
            Thread.CurrentPrincipal = _previous;
            _previous = null;
        }
    }
}
