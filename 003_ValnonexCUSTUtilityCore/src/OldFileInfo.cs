/*
 * Reads a folder string of the form "OBJ:objectId,typeId,extra..." into its parts. A blank input
 * returns an empty result whose Ok is false.
 */
using System;

namespace Valnonex.CUSTUtility.Core
{
    public class OldFileInfo
    {
        public Guid ObjectId;
        public Guid ObjectTypeId;
        public String[] Info;

        /// <summary>
        /// Only ObjectId decides success, so a missing or bad type id still counts as Ok.
        /// </summary>
        public bool Ok => ObjectId != Guid.Empty;


        public static OldFileInfo Parse(string value)
        {
            var result = new OldFileInfo();
            if (String.IsNullOrWhiteSpace(value))
                return result;

            if (value.StartsWith("OBJ:", StringComparison.OrdinalIgnoreCase))
                value = value.Substring(4);

            // For example, "OBJ:a, b, x, y" gives a as ObjectId, b as ObjectTypeId and ["x","y"]
            // as Info. A segment that is not a Guid leaves that id at Guid.Empty, because TryParse
            // writes Empty on failure.
            var parts = value.Split(',').TrimAll(true);

            if (parts.Count > 0)
                Guid.TryParse(parts[0], out result.ObjectId);

            if (parts.Count > 1)
                Guid.TryParse(parts[1], out result.ObjectTypeId);

            if (parts.Count > 2)
                result.Info = parts.GetRange(2, parts.Count - 2).ToArray();

            return result;
        }
    }
}
