/*
 * Reads and writes audience settings keyed by the object they belong to. Both GetAudience
 * overloads map rows through ToAudience into a dictionary keyed by object ID. UpdateAudience uses
 * that dictionary to decide, for each object, between updating its existing row and inserting a
 * new one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valnonex.Common;
using Valnonex.Contracts.Common.Security;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence
{
    /// <summary>
    /// Audiences in class PDRAudienceClass: flags in columns, the member lists (Users, Roles,
    /// Locations, OrgUnits, InheritedFrom) as comma separated ID lists.
    /// </summary>
    public class AudienceRepository : RepositoryBase, IAudienceRepository
    {
        private const string AudienceClass = "PDRAudienceClass";
        /// <summary>
        /// ID is the audience row's own key, used by the UPDATE. [Expression-ObjectID] is the
        /// object the audience belongs to, used as the dictionary key.
        /// </summary>
        private const string Columns = "ID, [Expression-ObjectID], Unrestricted, Configured, ConsiderRelated, StrictAdminControl, Users, Roles, Locations, OrgUnits, InheritedFrom";

        public AudienceRepository(IDbProvider dbProvider) : base(dbProvider)
        {
        }

        /// <summary>
        /// If several rows share an object ID, only the first becomes that object's audience.
        /// </summary>
        public IDictionary<Guid, AudienceInfo> GetAudience(string whereCondition) =>
            DbProvider.GetUnsecureData(AudienceClass, Columns, whereCondition, r => (ObjectId: r.Field<Guid>("Expression-ObjectID"), Audience: ToAudience(r)))
                .GroupBy(a => a.ObjectId)
                .ToDictionary(a => a.Key, a => a.First().Audience);

        /// <summary>
        /// A null or empty array returns an empty dictionary without building a condition or
        /// querying.
        /// </summary>
        public IDictionary<Guid, AudienceInfo> GetAudience(Guid[] objectIds) =>
            objectIds == null || objectIds.Length == 0
                ? new Dictionary<Guid, AudienceInfo>()
                : GetAudience(AsqlHelper.BuildInCondition("[Expression-ObjectID]", objectIds));

        public void UpdateAudience(UpdateAudienceInfo updateAudienceInfo)
        {
            var audience = updateAudienceInfo.Audience;
            // One query fetches the current rows of all target objects, and the same audience
            // values are then written for every object.
            var existing = GetAudience(updateAudienceInfo.ObjectIds);
            foreach (var objectId in updateAudienceInfo.ObjectIds)
            {
                // An object that already has a row keeps that row's ID so the UPDATE hits it;
                // otherwise a new ID is created for the insert.
                var values = new (string Name, object Value)[]
                {
                    ("@obj", objectId), ("@unrestricted", audience.Unrestricted), ("@configured", audience.Configured),
                    ("@related", audience.ConsiderRelated), ("@strict", audience.StrictAdminControl),
                    ("@users", JoinIds(audience.Users)), ("@roles", JoinIds(audience.Roles)), ("@locations", JoinIds(audience.Locations)),
                    ("@orgUnits", JoinIds(audience.OrgUnits)), ("@inherited", JoinIds(audience.InheritedFrom)),
                    ("@id", existing.TryGetValue(objectId, out var old) ? old.Id : Guid.NewGuid()),
                };
                // Both statements take the same parameter array; the UPDATE leaves the object
                // column as it is and does not use @obj.
                Sql(existing.ContainsKey(objectId)
                        ? "UPDATE PDRAudienceClass SET Unrestricted = @unrestricted, Configured = @configured, ConsiderRelated = @related, StrictAdminControl = @strict, " +
                          "Users = @users, Roles = @roles, Locations = @locations, OrgUnits = @orgUnits, InheritedFrom = @inherited WHERE ID = @id"
                        : "INSERT INTO PDRAudienceClass (ID, [Expression-ObjectID], Unrestricted, Configured, ConsiderRelated, StrictAdminControl, Users, Roles, Locations, OrgUnits, InheritedFrom) " +
                          "VALUES (@id, @obj, @unrestricted, @configured, @related, @strict, @users, @roles, @locations, @orgUnits, @inherited)",
                    values);
            }
        }

        /// <summary>
        /// Each ID costs one GetObjectTypeName call. IDs for which it returns null are dropped, and
        /// ToArray runs all the lookups at once.
        /// </summary>
        public IEnumerable<Tuple<Guid, string>> GetByObjects(IEnumerable<Guid> objectIds) =>
            objectIds.Select(id => Tuple.Create(id, GetObjectTypeName(id))).Where(t => t.Item2 != null).ToArray();

        private static AudienceInfo ToAudience(DataRow r) => new AudienceInfo
        {
            Id = r.Field<Guid>("ID"),
            Unrestricted = Flag(r, "Unrestricted"),
            Configured = Flag(r, "Configured"),
            ConsiderRelated = Flag(r, "ConsiderRelated"),
            StrictAdminControl = Flag(r, "StrictAdminControl"),
            Users = ParseIds(r["Users"]),
            Roles = ParseIds(r["Roles"]),
            Locations = ParseIds(r["Locations"]),
            OrgUnits = ParseIds(r["OrgUnits"]),
            InheritedFrom = ParseIds(r["InheritedFrom"]),
        };

        /// <summary>
        /// A NULL flag column counts as false.
        /// </summary>
        private static bool Flag(DataRow r, string column) => !r.IsNull(column) && Convert.ToBoolean(r[column]);
    }
}
