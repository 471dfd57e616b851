// Stand-in for the application platform: the sources a work-process component argument may come from.
using System;

namespace Valnonex.WorkProcess.Core
{
    [Flags]
    public enum Source
    {
        None = 0,
        Service = 1,
        Internal = 2,
    }
}
