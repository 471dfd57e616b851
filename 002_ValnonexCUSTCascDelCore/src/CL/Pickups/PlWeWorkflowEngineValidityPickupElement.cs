/*
 * Read-only record of one PLWEWorkflowEngineValidityPickup row, holding the raw integer Value next
 * to the same value cast to the enum type.
 */
using System;

namespace Valnonex.CUSTCascDel.Core.CL.Pickups
{
    public class PlWeWorkflowEngineValidityPickupElement
    {
        public readonly Guid ID;
        public readonly PlWeWorkflowEngineValidityPickup PickupValue;
        public readonly Int32 Value;
        public readonly String DisplayText;
        public readonly System.Nullable<Byte> Hidden;
        public readonly System.Nullable<Int32> Position;
        public readonly String Image;

        internal PlWeWorkflowEngineValidityPickupElement(Guid id, int value, string displaystring, Byte? hidden, Int32? position, String image)
        {
            this.ID = id;
            // The cast has no range check, so an undefined value yields an enum value with no
            // named member.
            this.PickupValue = (PlWeWorkflowEngineValidityPickup)value;
            this.Value = value;
            this.DisplayText = displaystring;
            this.Hidden = hidden;
            this.Position = position;
            this.Image = image;
        }
    }
}
