/*
 * Loads the SPSCommonPickupObjectStatus table once into a static map from enum value to element,
 * using double-checked locking. Rows with a null Value, or with a Value that has no enum member,
 * are skipped. A later row with the same Value replaces an earlier one. The map is assigned only
 * after it is complete.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Valnonex.CUSTCascDel.Core.CL.Pickups
{
    /// <summary>
    /// Lazily loaded, process-wide map from enum value to status pickup row. It is filled on first
    /// access only, under a lock.
    /// </summary>
    public class SpsCommonPickupObjectStatusConverter
    {
        /// <summary>
        /// volatile makes the unlocked null check see the fully built list that another thread
        /// assigned inside the lock.
        /// </summary>
        private static volatile SortedList<SpsCommonPickupObjectStatus, SpsCommonPickupObjectStatusElement> _elements;
        private static readonly object _elementsLock = new object();
        public static SortedList<SpsCommonPickupObjectStatus, SpsCommonPickupObjectStatusElement> Elements
        {
            get
            {
                // The first check avoids taking the lock once loading is done. The second check,
                // inside the lock, stops a waiting thread from loading again.
                if (_elements == null)
                {
                    lock (_elementsLock)
                    {
                        if (_elements == null) FillElements();
                    }
                }
                return _elements;
            }
        }

        private static void FillElements()
        {
            // The list is filled in a local and published at the end, so a reader that skips the
            // lock never sees a partial list.
            var elements = new SortedList<SpsCommonPickupObjectStatus, SpsCommonPickupObjectStatusElement>();
            var dt = ConvenienceLayerCore.DataDefinition.LoadTable("SPSCommonPickupObjectStatus", "");
            foreach (DataRow dr in dt.Rows)
            {
                var id = (Guid)dr["ID"];
                // A row with a null Value is skipped.
                if (dr.IsNull("Value")) continue;
                var val = (int)dr["Value"];
                var displaystring = dr.IsNull("DisplayString") ? "" : (string)dr["DisplayString"];
                var hidden = dr.IsNull("Hidden") ? (byte?)null : (byte?)dr["Hidden"];
                var stategroup = dr.IsNull("StateGroup") ? (int?)null : (int?)dr["StateGroup"];
                var statedescription = dr.IsNull("StateDescription") ? "" : (string)dr["StateDescription"];
                var position = dr.IsNull("Position") ? (int?)null : (int?)dr["Position"];
                var image = dr.IsNull("Image") ? "" : (string)dr["Image"];
                var pickupelement = new SpsCommonPickupObjectStatusElement(id,val,displaystring,hidden,stategroup,statedescription,position,image);
                // Always true here, since null Values were skipped above.
                if (!dr.IsNull("Value"))
                {
                    int value = Convert.ToInt32(dr["Value"]);
                    // Undefined values are dropped; for example, 99 is skipped unless some member
                    // equals 99.
                    if (Enum.IsDefined(typeof(SpsCommonPickupObjectStatus), value))
                    {
                        elements[(SpsCommonPickupObjectStatus)value] = pickupelement;
                    }
                }
            }
            _elements = elements;
        }
    }
}
