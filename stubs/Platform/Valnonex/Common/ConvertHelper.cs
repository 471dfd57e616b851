// Stand-in for the application platform: value conversions.
using System;

namespace Valnonex.Common
{
    public static class ConvertHelper
    {
        /// <summary>The value as a Guid (a Guid or its text), else <paramref name="defaultValue"/>.</summary>
        public static Guid ParseGuid(object value, Guid defaultValue)
        {
            if (value is Guid guid) return guid;
            return value != null && value != DBNull.Value && Guid.TryParse(value.ToString().Trim(), out Guid parsed) ? parsed : defaultValue;
        }
    }
}
