/*
 * Converts a role's security settings between the RoleSecuritySettings form and this contract
 * form. The constructor copies the role ids and turns each type rule into an EntityPermission. It
 * turns each cost center, location and org unit rule into a Dimension. ToRoleSecuritySettings
 * rebuilds the settings and keys type rules by entity id. Access levels are cast between int and
 * AccessLevel in both directions, so 3 becomes (AccessLevel)3 and comes back as 3 whether or not
 * AccessLevel names it. UserRolePermissionsChange carries the added, modified and removed items of
 * an object change.
 */
using System;
using System.Linq;
using Valnonex.Pandora.Contracts.ObjectsDiff;
using talnerex.SPS.BizLayer.Common.Security;

namespace Valnonex.Pandora.Contracts.Security
{
    public class UserRolePermissions
    {
        public Guid RoleId { get; set; }

        public Guid RoleObjectId { get; set; }

        /// <summary>
        /// All four arrays start empty, so a default instance or one built from null settings has
        /// no null arrays.
        /// </summary>
        public EntityPermission[] Entities { get; set; } = Array.Empty<EntityPermission>();

        public Dimension[] CostCenterDimensions { get; set; } = Array.Empty<Dimension>();

        public Dimension[] OrgUnitDimensions { get; set; } = Array.Empty<Dimension>();

        public Dimension[] LocationDimensions { get; set; } = Array.Empty<Dimension>();


        public UserRolePermissions()
        { }

        public UserRolePermissions(RoleSecuritySettings roleSecuritySettings)
        {
            // With null settings the instance keeps its defaults: Guid.Empty ids and empty arrays.
            if(roleSecuritySettings == null)
            { return; }

            this.RoleId = roleSecuritySettings.RoleID;
            this.RoleObjectId = roleSecuritySettings.ObjectID;

            var entities = new System.Collections.Generic.List<EntityPermission>();
            if(roleSecuritySettings.Types != null)
            {
                // Only the dictionary values are read, and each entity carries just its Id, so
                // Title, Name and Description stay null.
                foreach (var typeRule in roleSecuritySettings.Types.Values)
                {
                    // The rule's InternalID replaces the fresh Guid that AccessPermission would
                    // otherwise get.
                    entities.Add(new EntityPermission
                    {
                        Entity = new EntityInfo
                        {
                            Id = typeRule.TypeID
                        },
                        Permission = new AccessPermission
                        {
                            CreateAccess = (AccessLevel)typeRule.CreateAccess,
                            DeleteAccess = (AccessLevel)typeRule.DeleteAccess,
                            ReadAccess = (AccessLevel)typeRule.ReadAccess,
                            WriteAccess = (AccessLevel)typeRule.WriteAccess,
                            InternalId = typeRule.InternalID,
                        }
                    });
                }
            }
            // Entities is replaced even when Types is null, which gives an empty array.
            this.Entities = entities.ToArray();
            this.CostCenterDimensions = ToDimensions(roleSecuritySettings.CostCenters);
            this.LocationDimensions = ToDimensions(roleSecuritySettings.Locations);
            this.OrgUnitDimensions = ToDimensions(roleSecuritySettings.OrgUnits);

        }
        /// <summary>
        /// Dictionary keys are ignored; each value becomes one Dimension. Null input gives an empty
        /// array, so an entry with a null value would throw.
        /// </summary>
        /// <summary>The settings the permissions stand for (the reverse of the constructor); dimensions are keyed by their id.</summary>
        public RoleSecuritySettings ToRoleSecuritySettings() => new RoleSecuritySettings
        {
            RoleID = RoleId,
            ObjectID = RoleObjectId,
            Types = (Entities ?? Array.Empty<EntityPermission>()).ToDictionary(e => e.Entity.Id, e => new TypeSecurityRule
            {
                TypeID = e.Entity.Id,
                InternalID = e.Permission.InternalId,
                ReadAccess = (int)e.Permission.ReadAccess,
                WriteAccess = (int)e.Permission.WriteAccess,
                CreateAccess = (int)e.Permission.CreateAccess,
                DeleteAccess = (int)e.Permission.DeleteAccess,
            }),
            CostCenters = ToRules(CostCenterDimensions),
            Locations = ToRules(LocationDimensions),
            OrgUnits = ToRules(OrgUnitDimensions),
        };

        /// <summary>
        /// Null gives an empty dictionary. Two dimensions with the same Id make ToDictionary throw,
        /// and duplicate entity ids do the same in ToRoleSecuritySettings.
        /// </summary>
        private static System.Collections.Generic.Dictionary<Guid, DimensionSecurityRule> ToRules(Dimension[] dimensions) =>
            (dimensions ?? Array.Empty<Dimension>()).ToDictionary(d => d.Id, d => new DimensionSecurityRule(d.Id, d.InternalId) { IsInherit = d.Inherit });

        internal static Dimension[] ToDimensions(System.Collections.Generic.Dictionary<Guid, DimensionSecurityRule> rules) => rules?.Select(rule => new Dimension { Id = rule.Value.DimensionID, InternalId = rule.Value.InternalID, Inherit = rule.Value.IsInherit })?.ToArray() ?? Array.Empty<Dimension>();
    }

    /// <summary>
    /// Modified maps a string key to a dictionary of string-keyed values, and Removed lists string
    /// keys.
    /// </summary>
    public class UserRolePermissionsChange<T>: IObjectChange<T>
    {
        public T[] Added { get; set; }

        public System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, object>> Modified { get; set; }

        public string[] Removed { get; set; }
    }
}
