// Stand-in for the legacy service manager engine of the platform: helpers of activities (processes, users' computers and details, ownership).
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Stubs.Data;
using talnerex.ServiceManager.Common.DataContracts;
using talnerex.SPS.DataLayer;
using talnerex.SPS.Utility.GlobalConfiguration;

namespace talnerex.ServiceManager.Common
{
    /// <summary>
    /// Reads the seeded tables: workflow processes related to an object (PLSLProcessInstanceClassRelatedObject, active while
    /// PLSLProcessInstanceClassBase.[End] is empty), assets assigned to a user (SPSAssetClassBase.AssignedUser), users
    /// (SPSUserClassBase: LastName, FirstName, Phone, Email, CostCenter, Location, OU when present).
    /// </summary>
    public static class ActivityHelper
    {
        public static IEnumerable<ActivityProcessInfo> GetTicketActiveProcesses(Guid objectId)
        {
            if (!SqlDb.TableExists("PLSLProcessInstanceClassRelatedObject") || !SqlDb.TableExists("PLSLProcessInstanceClassBase")) return Enumerable.Empty<ActivityProcessInfo>();
            string name = SqlDb.TableExists("PLSLWorkflowProcessInstanceClassBase")
                ? "(SELECT w.WorkflowName FROM PLSLWorkflowProcessInstanceClassBase w WHERE w.[Expression-ObjectID] = p.[Expression-ObjectID])" : "NULL";
            return SqlDb.Query("SELECT p.[Expression-ObjectID] AS ProcessId, " + name + " AS WorkflowName FROM PLSLProcessInstanceClassBase p "
                    + "JOIN PLSLProcessInstanceClassRelatedObject r ON r.[Expression-ObjectID] = p.[Expression-ObjectID] WHERE r.ObjectID = @id AND p.[End] IS NULL",
                    new Dictionary<string, object> { { "@id", objectId } }).Rows.Cast<DataRow>()
                .Select(r => new ActivityProcessInfo { ProcessId = (Guid)r["ProcessId"], WorkflowName = r["WorkflowName"] as string }).ToList();
        }

        /// <summary>The first computer assigned to the user (by object ID or user fragment ID), or null.</summary>
        public static ObjectReferenceInfo GetUserDefaultComputer(Guid userId)
        {
            if (!SqlDb.TableExists("SPSAssetClassBase") || !SqlDb.TableExists("SPSComputerClassBase")) return null;
            DataTable table = SqlDb.Query("SELECT c.[Expression-ObjectID] AS Id, c.Name FROM SPSComputerClassBase c JOIN SPSAssetClassBase a ON a.[Expression-ObjectID] = c.[Expression-ObjectID] "
                + "WHERE a.AssignedUser = @user OR a.AssignedUser IN (SELECT ID FROM SPSUserClassBase WHERE [Expression-ObjectID] = @user) ORDER BY c.Name",
                new Dictionary<string, object> { { "@user", userId } });
            return table.Rows.Count == 0 ? null : new ObjectReferenceInfo { Id = (Guid)table.Rows[0]["Id"], Name = table.Rows[0]["Name"] as string };
        }

        public static UserDetailsInfo GetUserDetails(Guid userId)
        {
            DataRow row = UserRow(userId);
            if (row == null) return null;
            string Text(string column) => row.Table.Columns.Contains(column) ? row[column] as string : null;
            return new UserDetailsInfo { Id = (Guid)row["ID"], LastName = Text("LastName"), FirstName = Text("FirstName"), Phone = Text("Phone"), Email = Text("Email") };
        }

        public static bool IsTaskOwnershipInherited(Guid typeId) =>
            typeId == SVMConst.TaskTypeId && GlobalConfigurationProvider.Instance.ServiceDeskConfiguration.InheritTaskOwnershipFromInitiator;

        /// <summary>Sets the activity's owning cost center, location and organizational unit (SPSCommonClassBase).</summary>
        public static void SetOwnership(SPSObject activity, Guid costCenter, Guid location, Guid organizationalUnit)
        {
            DataRow common = activity["SPSCommonClassBase"];
            Set(common, "CostCenter", costCenter);
            Set(common, "Location", location);
            Set(common, "OU", organizationalUnit);
        }

        /// <summary>Takes the ownership from the user's cost center, location and organizational unit.</summary>
        public static void SetOwnership(SPSObject activity, Guid userId)
        {
            DataRow user = UserRow(userId);
            Guid Value(string column) => user != null && user.Table.Columns.Contains(column) && user[column] is Guid id ? id : Guid.Empty;
            SetOwnership(activity, Value("CostCenter"), Value("Location"), Value("OU"));
        }

        private static DataRow UserRow(Guid userId)
        {
            if (!SqlDb.TableExists("SPSUserClassBase")) return null;
            DataTable table = SqlDb.Query("SELECT * FROM SPSUserClassBase WHERE ID = @id OR [Expression-ObjectID] = @id", new Dictionary<string, object> { { "@id", userId } });
            return table.Rows.Count == 0 ? null : table.Rows[0];
        }

        private static void Set(DataRow row, string column, Guid value)
        {
            if (row != null && row.Table.Columns.Contains(column)) row[column] = value == Guid.Empty ? (object)DBNull.Value : value;
        }
    }
}
