// Stand-in for the application platform.
using System;

namespace Valnonex.Common
{
    /// <summary>Argument checks.</summary>
    public static class Guard
    {
        /// <summary>Returns value, or throws ArgumentNullException naming the argument when it is null.</summary>
        public static T NullArgument<T>(this T value, string name)
        {
            if (value == null) throw new ArgumentNullException(name);
            return value;
        }
    }
}
