/*
 * Lazily loads the SPSCommonPickupObjectStateReason table into a static map from enum value to
 * element. Rows with a null Value, or with a Value that has no enum member, are left out. When two
 * rows share a Value, the later row replaces the earlier one. String columns default to "", and
 * nullable numeric columns stay null.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Valnonex.CUSTCascDel.Core.CL.Pickups
{
    public class SpsCommonPickupObjectStateReasonConverter
    {
        private static SortedList<SpsCommonPickupObjectStateReason, SpsCommonPickupObjectStateReasonElement> _elements;
        public static SortedList<SpsCommonPickupObjectStateReason, SpsCommonPickupObjectStateReasonElement> Elements
        {
            get
            {
                // Filled on the first read and then reused; later changes to the table are not
                // seen.
                if (_elements == null) FillElements();
                return _elements;
            }
        }

        private static void FillElements()
        {
            _elements = new SortedList<SpsCommonPickupObjectStateReason, SpsCommonPickupObjectStateReasonElement>();
            var dt = ConvenienceLayerCore.DataDefinition.LoadTable("SPSCommonPickupObjectStateReason", "");
            foreach (DataRow dr in dt.Rows)
            {
                var id = (Guid)dr["ID"];
                // Rows with a null Value are skipped before the cast below.
                if (dr.IsNull("Value")) continue;
                var val = (int)dr["Value"];
                var displaystring = dr.IsNull("DisplayString") ? "" : (string)dr["DisplayString"];
                var hidden = dr.IsNull("Hidden") ? (byte?)null : (byte?)dr["Hidden"];
                var reasondescription = dr.IsNull("ReasonDescription") ? "" : (string)dr["ReasonDescription"];
                var stategroup = dr.IsNull("StateGroup") ? (int?)null : (int?)dr["StateGroup"];
                var position = dr.IsNull("Position") ? (int?)null : (int?)dr["Position"];
                var image = dr.IsNull("Image") ? "" : (string)dr["Image"];
                var state = dr.IsNull("State") ? (int?)null : (int?)dr["State"];
                var pickupelement = new SpsCommonPickupObjectStateReasonElement(id,val,displaystring,hidden,reasondescription,stategroup,position,image,state);
                // Value is non-null at this point, because null rows were skipped above.
                if (!dr.IsNull("Value"))
                {
                    // Convert.ToInt32 reads the same cell that was already cast into val.
                    int value = Convert.ToInt32(dr["Value"]);
                    // Only defined enum members become keys. For example, a Value of 99 with no
                    // matching member is dropped.
                    if (Enum.IsDefined(typeof(SpsCommonPickupObjectStateReason), value))
                    {
                        _elements[(SpsCommonPickupObjectStateReason)value] = pickupelement;
                    }
                }
            }
        }
    }
}
