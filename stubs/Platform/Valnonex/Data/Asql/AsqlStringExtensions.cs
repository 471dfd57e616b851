// Stand-in for the application platform.
using System;
namespace Valnonex.Data.Asql
{
    public static class AsqlStringExtensions
    {
        /// <summary>Ordinal comparison ignoring case, as ASQL names are compared.</summary>
        public static bool EqualsOrdIgnoreCase(this string value, string other)
        {
            return string.Equals(value, other, StringComparison.OrdinalIgnoreCase);
        }
    }
}
