/*
 * Extends the generic objects diff for UserRolePermissions. CalculateDiff takes the base diff and
 * stamps it with the role ids of the base object. CheckArrayPropertiesChanges diffs the Entities
 * array and the three dimension arrays element by element, keyed by id, instead of comparing them
 * as whole values.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Valnonex.Pandora.BizLogic.ObjectsDiff;
using Valnonex.Pandora.Contracts.Security;

namespace Valnonex.Pandora.BizLogic.Security
{
    public class UserRolePermissionsDiffCalculator : ObjectsDiffCalculator<UserRolePermissions, UserRolePermissionsDiff>
    {
        private const string EntitiesKey = "Entities";
        private const string OrgUnitsDimensionsKey = "OrgUnitDimensions";
        private const string LocationsDimensionsKey = "LocationDimensions";
        private const string CostCenterDimensionsKey = "CostCenterDimensions";

        public override UserRolePermissionsDiff CalculateDiff(UserRolePermissions baseObject, UserRolePermissions newObject)
        {
            var diff = base.CalculateDiff(baseObject, newObject);
            // The role ids come from the base object, not the new one.
            diff.RoleId = baseObject.RoleId;
            diff.RoleObjectId = baseObject.RoleObjectId;
            return diff;
        }

        public override void CheckArrayPropertiesChanges(PropertyInfo property, object baseValue, object newValue, ref Dictionary<string, object> changes)
        {
            var pName = property.Name;
            var propType = property.PropertyType;
            // Matched case-insensitively and only when the property really is an EntityPermission
            // array. Entries are keyed by their entity's id.
            if ((pName.ToLower() == EntitiesKey.ToLower()) && (propType == typeof(EntityPermission[])))
            {
                var newParts = (EntityPermission[])newValue;
                changes.Add(pName, CheckObjectsArray<EntityPermission, UserRolePermissionsChange<EntityPermission>>(
                    (EntityPermission[])baseValue,
                    newParts,
                    (s) => s.Entity.Id.ToString()));
            }

            // Any of the three dimension names qualifies if the property is typed as Dimension[].
            // Other array properties add nothing here, and Add throws if the name is already in
            // changes.
            if ((string.Equals(pName, CostCenterDimensionsKey, StringComparison.CurrentCultureIgnoreCase) 
                 || string.Equals(pName, OrgUnitsDimensionsKey, StringComparison.CurrentCultureIgnoreCase)
                 || string.Equals(pName, LocationsDimensionsKey, StringComparison.CurrentCultureIgnoreCase)) && propType == typeof(Dimension[]))
            {
                var newItems = (Dimension[])newValue;
                changes.Add(pName, CheckObjectsArray<Dimension, UserRolePermissionsChange<Dimension>>(
                    (Dimension[])baseValue,
                    newItems,
                    (s) => s.Id.ToString()));
            }
        }
    }
}
