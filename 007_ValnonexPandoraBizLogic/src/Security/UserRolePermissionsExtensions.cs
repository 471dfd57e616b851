/*
 * Helpers around UserRolePermissions. ConvertFormat turns a dimension array into rules keyed by
 * DimensionID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Pandora.Contracts.Security;
using talnerex.SPS.BizLayer.Common.Security;

namespace Valnonex.Pandora.BizLogic.Security
{
    public static class UserRolePermissionsExtensions
    {
        internal static Dictionary<Guid, DimensionSecurityRule> ConvertFormat(Dimension[] dimensions)
        {
            // A null array gives an empty dictionary. When two dimensions share an id, the first
            // one's rule is kept, including its IsInherit flag.
            return dimensions?.Select(dimension => new DimensionSecurityRule(dimension.Id, dimension.InternalId)
            {
                IsInherit = dimension.Inherit,
            })
            .GroupBy(rule => rule.DimensionID)
            .ToDictionary(rule => rule.Key, rule => rule.First()) 
                   ?? new Dictionary<Guid, DimensionSecurityRule>();
        }

        public static UserRolePermissionsDiff CalcDiff(this UserRolePermissions source, UserRolePermissions target)
        {
            return new UserRolePermissionsDiff();
        }
    }
}
