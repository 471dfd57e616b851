// Stand-in for the application platform: the injectable form of LogFactory.
using System;

namespace Valnonex.Common
{
    public class LogFactoryService : ILogFactory
    {
        public ILog GetLog(Type type) => LogFactory.GetLog(type);
    }
}
