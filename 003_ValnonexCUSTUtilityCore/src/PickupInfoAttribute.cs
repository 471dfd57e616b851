/*
 * Attaches a pickup fragment id, with a hidden flag, position and color, to enum members, and
 * reads the id back by reflection. The string constructors reject text that is not a non-empty
 * GUID, while the Guid constructor takes its value as given.
 */
using System;
using System.ComponentModel;

namespace Valnonex.CUSTUtility.Core
{
    public class PickupInfoAttribute : Attribute
    {
        [Description("Fragment-ID")]
        public Guid FragmentId { get; set; }

        [Description("Disabled")]
        public bool Hidden { get; set; }

        [Description("Color")]
        public string Color { get; set; }

        [Description("Position")]
        public int? Position { get; set; }

        public PickupInfoAttribute(Guid fragmentId, bool hidden = false, int? position = null,string color = null)
        {
            FragmentId = fragmentId;
            Hidden = hidden;
            Position = position;
            Color = color;
        }

        public PickupInfoAttribute(string fragmentId, bool hidden = false, int? position = null,string color=null)
        {
            // An unparsable or empty GUID throws ArgumentException at the point the attribute is
            // instantiated, such as during GetCustomAttributes.
            if (!Guid.TryParse(fragmentId, out var id) || id == Guid.Empty)
                throw new ArgumentException("FragmentId must be a valid non-empty GUID",nameof(fragmentId));
            FragmentId = id;
            Hidden = hidden;
            Position = position;
            Color = color;
        }

        /// <summary>
        /// Shortcut for a visible entry with a position and no color.
        /// </summary>
        public PickupInfoAttribute(string fragmentId,int position)
        {
            if (!Guid.TryParse(fragmentId, out var id) || id == Guid.Empty)
                throw new ArgumentException("FragmentId must be a valid non-empty GUID", nameof(fragmentId));
            FragmentId = id;
            Hidden = false;
            Position = position;
            Color = null;
        }
    }

    public static class PickupInfoAttributeExtensions
    {
        /// <summary>
        /// Finds the enum field named by ToString and takes the first PickupInfoAttribute on it;
        /// the result is false, with Guid.Empty, when the attribute is absent or its id is empty.
        /// </summary>
        public static bool GetPickupFragmentId(this Enum enumeration,out Guid result)
        {
            result = Guid.Empty;
            var enumerationName = enumeration.ToString();
            var attributes = enumeration.GetType().GetField(enumerationName).GetCustomAttributes(typeof(PickupInfoAttribute), false);
            if (attributes.Length>0 && attributes[0] is PickupInfoAttribute info)
            {
                result = info.FragmentId;
            }

            return result!=Guid.Empty;
        }
    }
}
