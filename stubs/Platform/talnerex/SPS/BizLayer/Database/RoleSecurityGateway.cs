// Stand-in for the application platform: reads and writes the security settings of a role (object type SPSSecurityTypeRole).
using System;
using System.Data;
using System.Linq;
using talnerex.SPS.BizLayer.Common.Security;
using talnerex.SPS.DataLayer;

namespace talnerex.SPS.BizLayer.Database
{
    /// <summary>
    /// A role is an object of type SPSSecurityTypeRole: its SPSSecurityClassRole fragment (ID, Name) and one
    /// PLSCTypeRule fragment per object type (TypeID, ReadAccess, WriteAccess, CreateAccess, DeleteAccess).
    /// </summary>
    public static class RoleSecurityGateway
    {
        private const string RoleType = "SPSSecurityTypeRole", RoleClass = "SPSSecurityClassRole", TypeRuleClass = "PLSCTypeRule";

        public static RoleSecuritySettings LoadSettings(Guid roleObjectId, RoleSecurityScope scope, bool readOnly)
        {
            SPSObject role = Load(roleObjectId);
            var settings = new RoleSecuritySettings { ObjectID = roleObjectId, RoleID = (Guid)role[RoleClass]["ID"], OriginalObject = readOnly ? null : role };
            foreach (DataRow row in role.GetFragmentTable(TypeRuleClass).Rows)
            {
                var rule = new TypeSecurityRule
                {
                    TypeID = (Guid)row["TypeID"], InternalID = (Guid)row["ID"],
                    ReadAccess = Convert.ToInt32(row["ReadAccess"]), WriteAccess = Convert.ToInt32(row["WriteAccess"]),
                    CreateAccess = Convert.ToInt32(row["CreateAccess"]), DeleteAccess = Convert.ToInt32(row["DeleteAccess"]),
                };
                settings.Types[rule.TypeID] = rule;
            }
            return settings;
        }

        /// <summary>Writes the type rules of the settings to their role object (rules not in the settings are removed).</summary>
        public static void StoreSettings(RoleSecuritySettings settings, RoleSecurityScope scope)
        {
            SPSObject role = settings.OriginalObject ?? Load(settings.ObjectID);
            DataTable table = role.GetFragmentTable(TypeRuleClass);
            foreach (DataRow row in table.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted).ToList())
                if (!settings.Types.ContainsKey((Guid)row["TypeID"])) row.Delete();
            foreach (TypeSecurityRule rule in settings.Types.Values)
            {
                DataRow row = table.Rows.Cast<DataRow>().FirstOrDefault(r => r.RowState != DataRowState.Deleted && (Guid)r["TypeID"] == rule.TypeID);
                if (row == null)
                {
                    row = role.CreateFragment(TypeRuleClass);
                    row["TypeID"] = rule.TypeID;
                    table.Rows.Add(row);
                }
                row["ReadAccess"] = rule.ReadAccess;
                row["WriteAccess"] = rule.WriteAccess;
                row["CreateAccess"] = rule.CreateAccess;
                row["DeleteAccess"] = rule.DeleteAccess;
            }
            role.Update();
        }

        /// <summary>A new role with the given name and copies of the role's settings; returns it saved.</summary>
        public static SPSObject CopySettings(Guid roleObjectId, string name)
        {
            SPSObject copy = Load(roleObjectId).CreateCopy(true);
            copy[RoleClass]["Name"] = name;
            copy.Update();
            return copy;
        }

        private static SPSObject Load(Guid roleObjectId)
        {
            SPSObject role = ObjectRequest.GetSPSObject(SPSDataEngineSchemaReader.TypeGetIDFromName(RoleType), roleObjectId);
            if (role == null || role.ObjectID == Guid.Empty) throw new ArgumentException("Role " + roleObjectId + " does not exist.", nameof(roleObjectId));
            return role;
        }
    }
}
