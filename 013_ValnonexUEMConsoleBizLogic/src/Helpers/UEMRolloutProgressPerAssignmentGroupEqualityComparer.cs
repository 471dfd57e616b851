/*
 * Equality comparer for rollout progress rows that treats two rows as the same only when both
 * AssignmentGroupID and ObjectID match, so one object can appear once for each group. Nulls are
 * handled as in the base comparer: two nulls match, and one null does not.
 */
using System;
using System.Collections.Generic;
using Valnonex.UEMConsole.Domain.Models.RolloutProgress;

namespace Valnonex.UEMConsole.BizLogic.Helpers
{
    public class UEMRolloutProgressPerAssignmentGroupEqualityComparer : IEqualityComparer<UEMRolloutProgressPerAssignmentGroupDomain>
    {
        public bool Equals(UEMRolloutProgressPerAssignmentGroupDomain item1, UEMRolloutProgressPerAssignmentGroupDomain item2)
        {
            if(item1 == null && item2 == null)
                return true;
            if((item1 == null && item2 != null) || (item1 != null && item2 == null))
                return false;            
            bool itemID = item1.AssignmentGroupID == item2.AssignmentGroupID;
            bool objectID = item1.ObjectID == item2.ObjectID;
            return  itemID && objectID;
        }

        public int GetHashCode(UEMRolloutProgressPerAssignmentGroupDomain item)
        {
            // Both IDs go into one key string of the form ObjectID:X;AssignmentGroupID:Y;, so rows
            // that are equal under Equals produce the same hash.
            var hashCodeString = String.Format("ObjectID:{0};AssignmentGroupID:{1};",
                                                item.ObjectID.ToString().ToUpper(),
                                                item.AssignmentGroupID.ToString().ToUpper());
            return hashCodeString.GetHashCode();
        }
    }
}
