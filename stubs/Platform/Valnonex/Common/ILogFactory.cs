// Stand-in for the application platform: hands out the logger of a type.
using System;

namespace Valnonex.Common
{
    public interface ILogFactory
    {
        ILog GetLog(Type type);
    }
}
