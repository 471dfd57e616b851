/*
 * Read-only record of one SPSCommonPickupObjectStatus row: the raw Value and its enum cast, the
 * display string, state group and description, position, image and hidden flag.
 */
using System;

namespace Valnonex.CUSTCascDel.Core.CL.Pickups
{
    public class SpsCommonPickupObjectStatusElement
    {
        public readonly Guid ID;
        public readonly SpsCommonPickupObjectStatus PickupValue;
        public readonly Int32 Value;
        public readonly String DisplayString;
        public readonly System.Nullable<Byte> Hidden;
        public readonly System.Nullable<Int32> StateGroup;
        public readonly String StateDescription;
        public readonly System.Nullable<Int32> Position;
        public readonly String Image;

        internal SpsCommonPickupObjectStatusElement(Guid id, int value, string displaystring, Byte? hidden, Int32? stategroup, String statedescription, Int32? position, String image)
        {
            this.ID = id;
            // Cast with no range check; the converter stores only defined values.
            this.PickupValue = (SpsCommonPickupObjectStatus)value;
            this.Value = value;
            this.DisplayString = displaystring;
            this.Hidden = hidden;
            this.StateGroup = stategroup;
            this.StateDescription = statedescription;
            this.Position = position;
            this.Image = image;
        }
    }
}
