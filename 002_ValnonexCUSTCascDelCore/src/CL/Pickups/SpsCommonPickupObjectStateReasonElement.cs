/*
 * Read-only record of one SPSCommonPickupObjectStateReason row. It keeps the raw Value and its
 * enum cast, along with the display string, reason text, state group, state, position, image and
 * hidden flag.
 */
using System;

namespace Valnonex.CUSTCascDel.Core.CL.Pickups
{
    public class SpsCommonPickupObjectStateReasonElement
    {
        public readonly Guid ID;
        public readonly SpsCommonPickupObjectStateReason PickupValue;
        public readonly Int32 Value;
        public readonly String DisplayString;
        public readonly System.Nullable<Byte> Hidden;
        public readonly String ReasonDescription;
        public readonly System.Nullable<Int32> StateGroup;
        public readonly System.Nullable<Int32> Position;
        public readonly String Image;
        public readonly System.Nullable<Int32> State;

        internal SpsCommonPickupObjectStateReasonElement(Guid id, int value, string displaystring, Byte? hidden, String reasondescription, Int32? stategroup, Int32? position, String image, Int32? state)
        {
            this.ID = id;
            // Cast without a range check; the converter only stores elements whose value is a
            // defined member.
            this.PickupValue = (SpsCommonPickupObjectStateReason)value;
            this.Value = value;
            this.DisplayString = displaystring;
            this.Hidden = hidden;
            this.ReasonDescription = reasondescription;
            this.StateGroup = stategroup;
            this.Position = position;
            this.Image = image;
            this.State = state;
        }
    }
}
