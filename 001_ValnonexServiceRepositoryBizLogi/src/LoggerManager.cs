/*
 * Resolves an ILog from the service locator on the first call and caches it in a static field for
 * every later call.
 */
using Valnonex.Common;
using Valnonex.Hosting.Contracts.DependencyResolver;

namespace Valnonex.ServiceRepository.BizLogic
{
    public static class LoggerManager
    {
        private static ILog _log;

        public static ILog GetLog()
        {
            return _log ?? (_log = ServiceLocator.Current.GetInstance<ILog>());
        }
    }
}
