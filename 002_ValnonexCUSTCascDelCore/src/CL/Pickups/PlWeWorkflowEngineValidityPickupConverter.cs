/*
 * Builds, on first access, a static map from PlWeWorkflowEngineValidityPickup enum values to
 * elements read from the PLWEWorkflowEngineValidityPickup table. Rows whose Value is null, or is
 * not a defined enum member, are dropped. A later row with the same Value replaces an earlier one.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Valnonex.CUSTCascDel.Core.CL.Pickups
{
    public class PlWeWorkflowEngineValidityPickupConverter
    {
        private static SortedList<PlWeWorkflowEngineValidityPickup, PlWeWorkflowEngineValidityPickupElement> _elements;
        public static SortedList<PlWeWorkflowEngineValidityPickup, PlWeWorkflowEngineValidityPickupElement> Elements
        {
            get
            {
                // Filled on first read and then kept for the lifetime of the static field; later
                // table changes are not picked up.
                if (_elements == null) FillElements();
                return _elements;
            }
        }

        private static void FillElements()
        {
            // The list is built in a local and assigned only at the end, so Elements never returns
            // a half-filled list.
            var elements = new SortedList<PlWeWorkflowEngineValidityPickup, PlWeWorkflowEngineValidityPickupElement>();
            var dt = ConvenienceLayerCore.DataDefinition.LoadTable("PLWEWorkflowEngineValidityPickup", "");
            foreach (DataRow dr in dt.Rows)
            {
                var id = (Guid)dr["ID"];
                // A row with a null Value gets 0 here and is then skipped by the null check on Value below.
                var val = dr.IsNull("Value") ? 0 : (int)dr["Value"];
                var displaystring = dr.IsNull("DisplayText") ? "" : (string)dr["DisplayText"];
                var hidden = dr.IsNull("Hidden") ? (byte?)null : (byte?)dr["Hidden"];
                var position = dr.IsNull("Position") ? (int?)null : (int?)dr["Position"];
                var image = dr.IsNull("Image") ? "" : (string)dr["Image"];
                var pickupelement = new PlWeWorkflowEngineValidityPickupElement(id,val,displaystring,hidden,position,image);
                if (!dr.IsNull("Value"))
                {
                    int value = Convert.ToInt32(dr["Value"]);
                    // Enum.IsDefined drops values with no enum member; for example, a Value of 99
                    // is skipped unless some member equals 99.
                    if (Enum.IsDefined(typeof(PlWeWorkflowEngineValidityPickup), value))
                    {
                        elements[(PlWeWorkflowEngineValidityPickup)value] = pickupelement;
                    }
                }
            }
            _elements = elements;
        }
    }
}
