// Stand-in for the application platform: sets the invariant culture until disposed, then restores the thread's cultures.
using System.Globalization;
using System.Threading;

namespace Valnonex.Persistence.Contracts
{
    public class InvariantCultureContext : IInvariantCultureContext
    {
        private readonly CultureInfo _culture = Thread.CurrentThread.CurrentCulture;
        private readonly CultureInfo _uiCulture = Thread.CurrentThread.CurrentUICulture;

        public InvariantCultureContext()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = _culture;
            Thread.CurrentThread.CurrentUICulture = _uiCulture;
        }
    }
}
