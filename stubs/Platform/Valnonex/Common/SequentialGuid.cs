// Stand-in for the application platform: new IDs for database rows.
using System;

namespace Valnonex.Common
{
    public static class SequentialGuid
    {
        public static Guid NewSqlGuid() => Guid.NewGuid();
    }
}
