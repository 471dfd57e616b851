/*
 * Maps each data definition and column name to the ASQL expression that the query container's
 * ColumnClause writes before "AS" and the column name. The table is built once, at type
 * initialization, and is read only through Get, which ColumnClause calls once per column. Most
 * entries are plain attribute paths or [Expression-ObjectID]. Others are CASE expressions,
 * SUBQUERY aggregates or T(...) references. The target-group entries keep a {0}, which
 * string.Format fills from that column's ParamsForExpressions arguments.
 */
using System.Collections.Generic;
using Valnonex.UEMConsole.Common.Const.ColumnDefinitionsName.cs;
using Valnonex.UEMConsole.Common.Models.Enums.ServiceStore;

namespace Valnonex.UEMConsole.Common.Services.ServiceStore
{
    /// <summary>
    /// The ASQL expression behind each column name of a data definition. "{0}" in an expression is
    /// filled from the container's ParamsForExpressions.
    /// </summary>
    public static class ServiceStoreColumnExpressions
    {
        /// <summary>
        /// Relation between the group assignment class and the computer class base, used by the
        /// UEMObjects target-group columns. The total counts relation rows where R.Computers =
        /// '{0}'. The installed count takes R.GroupAssignments from those same rows as the set
        /// S.Computer must be in, alongside S.Software = base.[ID] and S.Installed = 1.
        /// </summary>
        private const string DeviceRelation = "[SchemaRelation-UEMGroupAssignmentClass2SPSComputerClassBase]";
        /// <summary>
        /// Relation between the group assignment class and the article class base, used by the
        /// UEMDevices target-group columns. The total counts rows where R.Services = '{0}'. The
        /// installed count takes R.GroupAssignments from those rows as the set S.Software must be
        /// in, with S.Computer = base.[ID] and S.Installed = 1.
        /// </summary>
        private const string SoftwareRelation = "[SchemaRelation-UEMGroupAssignmentClass2SPSArticleClassBase]";

        /// <summary>
        /// Each definition has its own column dictionary, so a name is found only under the
        /// definition it was added to. Example: a ComputerClassBase container has columns Name and
        /// UEMDevicesTotalCountInTargetGroupCalculated, with { "G" } as that second column's
        /// arguments. It gets "Name AS " plus the Name constant, then
        /// "SUBQUERY([SchemaRelation-UEMGroupAssignmentClass2SPSArticleClassBase] AS R, COUNT(*),
        /// R.Services = 'G') AS " plus the second constant. TypeName is 'SPSComputerType' only
        /// where UsedInTypeSPSComputerType is set. ManagementTypeStr has no ELSE branch for values
        /// other than 1, 2 and 3. UEMDevicesProgressInActiveGroups and
        /// UEMDeviceRolloutProgressGeneralProgress share one expression.
        /// </summary>
        private static readonly Dictionary<ServiceStoreDataDefinitions, Dictionary<string, string>> Expressions =
            new Dictionary<ServiceStoreDataDefinitions, Dictionary<string, string>>
            {
                {
                    ServiceStoreDataDefinitions.ComputerClassBase, new Dictionary<string, string>
                    {
                        { SPSComputerClassBaseColumnDefinitions.ObjectID, "[Expression-ObjectID]" },
                        { SPSComputerClassBaseColumnDefinitions.ID, "[ID]" },
                        { SPSComputerClassBaseColumnDefinitions.TypeName, "CASE WHEN UsedInTypeSPSComputerType IS NULL THEN NULL ELSE 'SPSComputerType' END" },
                        { SPSComputerClassBaseColumnDefinitions.Name, "Name" },
                        { SPSComputerClassBaseColumnDefinitions.Domain, "Domain" },
                        { SPSComputerClassBaseColumnDefinitions.SerialNumber, "SerialNumber" },
                        { SPSComputerClassBaseColumnDefinitions.InventoryNumber, "InventoryNumber" },
                        { SPSComputerClassBaseColumnDefinitions.LastSeen, "LastSeen" },
                        { SPSComputerClassBaseColumnDefinitions.Location, "Location" },
                        { SPSComputerClassBaseColumnDefinitions.Model, "Model" },
                        { SPSComputerClassBaseColumnDefinitions.OrganizationalUnitRef, "OrganizationalUnit" },
                        { SPSComputerClassBaseColumnDefinitions.OrganizationalUnitName, "OrganizationalUnit.Name" },
                        { SPSComputerClassBaseColumnDefinitions.PrincipalUserRef, "PrincipalUser" },
                        { SPSComputerClassBaseColumnDefinitions.PrincipalUserFirstName, "PrincipalUser.FirstName" },
                        { SPSComputerClassBaseColumnDefinitions.PrincipalUserLastName, "PrincipalUser.LastName" },
                        { SPSComputerClassBaseColumnDefinitions.EmpirumClientId, "EmpirumClientId" },
                        { SPSComputerClassBaseColumnDefinitions.OSPlatform, "OSPlatform" },
                        { SPSComputerClassBaseColumnDefinitions.OSVersion, "OSVersion" },
                        { SPSComputerClassBaseColumnDefinitions.OwnershipPickup, "Ownership" },
                        { SPSComputerClassBaseColumnDefinitions.ManagementTypePickup, "ManagementType" },
                        { SPSComputerClassBaseColumnDefinitions.ManagementTypeStr, "CASE ManagementType WHEN 1 THEN 'Empirum' WHEN 2 THEN 'Silverback' WHEN 3 THEN 'Composite' END" },
                        { SPSComputerClassBaseColumnDefinitions.StatusPickup, "Status" },
                        { SPSComputerClassBaseColumnDefinitions.TypePickup, "Type" },
                        { SPSComputerClassBaseColumnDefinitions.UEMDevicesInstalledCountInActiveGroups, "SUBQUERY(UEMDeviceInfoInAssignmentGroupClass AS I, SUM(I.Installed), I.[Expression-ObjectID] = base.[Expression-ObjectID])" },
                        { SPSComputerClassBaseColumnDefinitions.UEMDevicesTotalCountInActiveGroups, "SUBQUERY(UEMDeviceInfoInAssignmentGroupClass AS I, SUM(I.Total), I.[Expression-ObjectID] = base.[Expression-ObjectID])" },
                        { SPSComputerClassBaseColumnDefinitions.UEMDevicesProgressInActiveGroups, "T(UEMDeviceRolloutProgressGeneralClass).Progress" },
                        // software assigned to group {0}, and how many of it is installed on the device
                        { SPSComputerClassBaseColumnDefinitions.UEMDevicesTotalCountInTargetGroupCalculated, "SUBQUERY(" + SoftwareRelation + " AS R, COUNT(*), R.Services = '{0}')" },
                        { SPSComputerClassBaseColumnDefinitions.UEMDevicesInstalledCountInTargetGroupCalculated, "SUBQUERY(UEMSoftwareInstallationClass AS S, COUNT(*), S.Computer = base.[ID] AND S.Installed = 1 AND S.Software IN SUBQUERY(" + SoftwareRelation + " AS R, R.GroupAssignments, R.Services = '{0}'))" },
                        { SPSComputerClassBaseColumnDefinitions.UEMDeviceRolloutProgressGeneralInstall, "T(UEMDeviceRolloutProgressGeneralClass).Installed" },
                        { SPSComputerClassBaseColumnDefinitions.UEMDeviceRolloutProgressGeneralTotal, "T(UEMDeviceRolloutProgressGeneralClass).Total" },
                        { SPSComputerClassBaseColumnDefinitions.UEMDeviceRolloutProgressGeneralProgress, "T(UEMDeviceRolloutProgressGeneralClass).Progress" },
                    }
                },
                {
                    ServiceStoreDataDefinitions.UEMObjectsStorage, new Dictionary<string, string>
                    {
                        { SPSArticleClassBaseColumnDefinitions.ObjectID, "[Expression-ObjectID]" },
                        { SPSArticleClassBaseColumnDefinitions.ID, "[ID]" },
                        { SPSArticleClassBaseColumnDefinitions.UEMObjectsInstalledCountInActiveGroups, "SUBQUERY(UEMObjectInfoInAssignmentGroupClass AS I, SUM(I.Installed), I.[Expression-ObjectID] = base.[Expression-ObjectID])" },
                        { SPSArticleClassBaseColumnDefinitions.UEMObjectsTotalCountInActiveGroups, "SUBQUERY(UEMObjectInfoInAssignmentGroupClass AS I, SUM(I.Total), I.[Expression-ObjectID] = base.[Expression-ObjectID])" },
                        // devices in group {0}, and on how many of them the software is installed
                        { SPSArticleClassBaseColumnDefinitions.UEMObjectsTotalCountInTargetGroupCalculated, "SUBQUERY(" + DeviceRelation + " AS R, COUNT(*), R.Computers = '{0}')" },
                        { SPSArticleClassBaseColumnDefinitions.UEMObjectsInstalledCountInTargetGroupCalculated, "SUBQUERY(UEMSoftwareInstallationClass AS S, COUNT(*), S.Software = base.[ID] AND S.Installed = 1 AND S.Computer IN SUBQUERY(" + DeviceRelation + " AS R, R.GroupAssignments, R.Computers = '{0}'))" },
                        { SPSArticleClassBaseColumnDefinitions.UEMObjectRolloutProgressGeneralInstall, "T(UEMObjectRolloutProgressGeneralClass).Installed" },
                        { SPSArticleClassBaseColumnDefinitions.UEMObjectRolloutProgressGeneralTotal, "T(UEMObjectRolloutProgressGeneralClass).Total" },
                        { SPSArticleClassBaseColumnDefinitions.UEMObjectRolloutProgressGeneralProgress, "T(UEMObjectRolloutProgressGeneralClass).Progress" },
                    }
                },
                {
                    ServiceStoreDataDefinitions.UEMGroupAssignmentClass, new Dictionary<string, string>
                    {
                        { UEMGroupAssignmentClassColumnDefinitions.ObjectID, "[Expression-ObjectID]" },
                        { UEMGroupAssignmentClassColumnDefinitions.ID, "[ID]" },
                    }
                },
                { ServiceStoreDataDefinitions.UEMDeviceInfoInAssignmentGroupClass, InfoInGroup() },
                { ServiceStoreDataDefinitions.UEMObjectInfoInAssignmentGroupClass, InfoInGroup() },
                {
                    ServiceStoreDataDefinitions.cs_UEMGroupRolloutProgressGeneralClass, new Dictionary<string, string>
                    {
                        { UEMGroupRolloutProgressGeneralClassColumnDefinition.ObjectID, "[Expression-ObjectID]" },
                        { UEMGroupRolloutProgressGeneralClassColumnDefinition.ID, "[ID]" },
                        { UEMGroupRolloutProgressGeneralClassColumnDefinition.FullyComplete, "FullyComplete" },
                        { UEMGroupRolloutProgressGeneralClassColumnDefinition.PartialyComplete, "PartialyComplete" },
                        { UEMGroupRolloutProgressGeneralClassColumnDefinition.NotStarted, "NotStarted" },
                        { UEMGroupRolloutProgressGeneralClassColumnDefinition.FullyCompleteAbsolute, "FullyCompleteAbsolute" },
                        { UEMGroupRolloutProgressGeneralClassColumnDefinition.PartialyCompleteAbsolute, "PartialyCompleteAbsolute" },
                        { UEMGroupRolloutProgressGeneralClassColumnDefinition.NotStartedAbsolute, "NotStartedAbsolute" },
                    }
                },
            };

        /// <summary>
        /// Builds the column set shared by the device-info and object-info definitions, keyed by
        /// the device-info column constants in both cases. Each call returns a new dictionary, so
        /// the two entries hold separate instances. These are the classes whose Installed and Total
        /// the ActiveGroups SUBQUERY entries above sum, matched on [Expression-ObjectID].
        /// </summary>
        private static Dictionary<string, string> InfoInGroup()
        {
            // UEMAssignmentGroup reads the group reference itself, while
            // UEMAssignmentGroupObjectID follows that reference to its [Expression-ObjectID].
            return new Dictionary<string, string>
            {
                { UEMDeviceInfoInAssignmentGroupColumnDefinitions.ObjectID, "[Expression-ObjectID]" },
                { UEMDeviceInfoInAssignmentGroupColumnDefinitions.ID, "[ID]" },
                { UEMDeviceInfoInAssignmentGroupColumnDefinitions.Total, "Total" },
                { UEMDeviceInfoInAssignmentGroupColumnDefinitions.Installed, "Installed" },
                { UEMDeviceInfoInAssignmentGroupColumnDefinitions.Progress, "Progress" },
                { UEMDeviceInfoInAssignmentGroupColumnDefinitions.IsErrorOccured, "IsErrorOccured" },
                { UEMDeviceInfoInAssignmentGroupColumnDefinitions.UEMAssignmentGroup, "UEMAssignmentGroup" },
                { UEMDeviceInfoInAssignmentGroupColumnDefinitions.UEMAssignmentGroupObjectID, "UEMAssignmentGroup.[Expression-ObjectID]" },
            };
        }

        /// <summary>
        /// The expression of a column; throws KeyNotFoundException for a name the definition lacks.
        /// </summary>
        public static string Get(ServiceStoreDataDefinitions definition, string columnName)
        {
            // The outer index also throws KeyNotFoundException for a definition with no entry, and
            // a null column name throws ArgumentNullException. ColumnClause calls this for every
            // column, and the executor builds that clause before calling the provider, so one bad
            // name fails the whole query before any data is read.
            return Expressions[definition][columnName];
        }
    }
}
