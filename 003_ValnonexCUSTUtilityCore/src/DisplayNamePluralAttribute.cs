/*
 * Attribute holding a plural display name for a type, read by GetDisplayNamePlural.
 */
using System;

namespace Valnonex.CUSTUtility.Core
{
    public class DisplayNamePluralAttribute : System.Attribute
    {
        public string DisplayNamePlural { get; set; }

        public DisplayNamePluralAttribute(string value)
        {
            this.DisplayNamePlural = value;
        }
    }
}
