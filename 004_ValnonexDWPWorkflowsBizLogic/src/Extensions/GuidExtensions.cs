/*
 * Adds a Guid extension that reports whether the value equals Guid.Empty.
 */
using System;

namespace Valnonex.DWP.Workflows.BizLogic.Extensions
{
    public static class GuidExtensions
    {
        public static bool IsEmpty(this Guid input)
        {
            return input == Guid.Empty;
        }
    }
}
