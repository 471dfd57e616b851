// Stand-in for the application platform: name lookups on the class lists of the schema.
using System;
using System.Collections.Generic;
using System.Linq;

namespace talnerex.SPS.DataLayer.Schema.Internal
{
    public static class ObjectClassListExtensions
    {
        /// <summary>True when a class of that name (without case) is in the list.</summary>
        public static bool Contains(this IEnumerable<ObjectClass> classes, string className)
            => classes.Any(c => string.Equals(c.Name, className, StringComparison.OrdinalIgnoreCase));
    }
}
