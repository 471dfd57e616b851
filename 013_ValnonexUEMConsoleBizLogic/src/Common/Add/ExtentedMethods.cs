using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Valnonex.UEMConsole.Common.Add
{
    public static class ExtentedMethods
    {
        /// <summary>
        /// The text of the member's Description attribute, or the member name when it has none.
        /// </summary>
        public static string ToDescriptionString(this Enum value)
        {
            // Members that share a value (other spellings of one member) share its description.
            var attribute = value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(field => Equals(field.GetValue(null), value))
                .Select(field => field.GetCustomAttribute<DescriptionAttribute>())
                .FirstOrDefault(a => a != null);
            return attribute != null ? attribute.Description : value.ToString();
        }

        /// <summary>
        /// The enum member named by the text (case ignored), or null when none is.
        /// </summary>
        public static T? ToEnum<T>(this string value) where T : struct
        {
            T result;
            if (!string.IsNullOrWhiteSpace(value) && Enum.TryParse(value.Trim(), true, out result))
                return result;
            return null;
        }
    }
}
