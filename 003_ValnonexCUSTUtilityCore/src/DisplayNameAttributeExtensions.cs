/*
 * Looks up the display names that types declare through DisplayNameAttribute and
 * DisplayNamePluralAttribute. It picks singular or plural from a count and falls back to the
 * type's own name, or to null when useNameIfEmpty is false. Attributes match only by exact type,
 * so subclasses of them are ignored.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace Valnonex.CUSTUtility.Core
{
    public static class DisplayNameAttributeExtensions
    {
        public static string GetTypeDisplayNameAttribute(this object obj, double number, bool useNameIfEmpty = true)
        {
            if (obj == null) return "";
            var type = obj.GetType();
            // A number within double.Epsilon of 1 uses the singular; 0, 2 or 1.5 all take the
            // plural.
            return Math.Abs(number - 1) <= double.Epsilon ? type.GetDisplayName(useNameIfEmpty) : type.GetDisplayNamePlural(useNameIfEmpty);
        }

        public static string GetDisplayName(this Type type, bool useNameIfEmpty = true)
        {
            var attrs = type.GetCustomAttributes(true);

            var attrDisplayName = attrs.FirstOrDefault(a => a.GetType() == typeof(DisplayNameAttribute)) as DisplayNameAttribute;
            if (attrDisplayName != null) return attrDisplayName.DisplayName;

            return useNameIfEmpty ? type.Name : null;
        }

        public static string GetDisplayNamePlural(this Type type, bool useNameIfEmpty = true)
        {
            var attrs = type.GetCustomAttributes(true);

            var attrPlural = attrs.FirstOrDefault(a => a.GetType() == typeof(DisplayNamePluralAttribute)) as DisplayNamePluralAttribute;
            // Without a plural attribute, the singular display name is used before the type name.
            if (attrPlural != null) return attrPlural.DisplayNamePlural;

            var attrDisplayName = attrs.FirstOrDefault(a => a.GetType() == typeof(DisplayNameAttribute)) as DisplayNameAttribute;
            if (attrDisplayName != null) return attrDisplayName.DisplayName;

            return useNameIfEmpty ? type.Name : null;
        }
    }
}
