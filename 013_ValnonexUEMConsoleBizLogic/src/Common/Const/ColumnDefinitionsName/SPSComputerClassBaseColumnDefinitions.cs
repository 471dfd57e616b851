/*
 * Lists the device class's column names as string constants, each equal to its identifier. These
 * are const, so each value is built into the code that uses it; a changed value reaches callers in
 * other assemblies only once they are recompiled, and until then they still ask for the old column
 * name.
 */
namespace Valnonex.UEMConsole.Common.Const.ColumnDefinitionsName.cs
{
    /// <summary>
    /// Column names (result aliases) of the device class; their expressions are in
    /// ServiceStoreColumnExpressions.
    /// </summary>
    public static class SPSComputerClassBaseColumnDefinitions
    {
        /// <summary>
        /// ObjectID and ID are declared here with the same values as in the other column classes,
        /// so the same two names are read for every class.
        /// </summary>
        public const string ObjectID = "ObjectID";
        public const string ID = "ID";
        public const string TypeName = "TypeName";
        public const string Name = "Name";
        public const string Domain = "Domain";
        public const string SerialNumber = "SerialNumber";
        public const string InventoryNumber = "InventoryNumber";
        public const string LastSeen = "LastSeen";
        public const string Location = "Location";
        public const string Model = "Model";
        public const string OrganizationalUnitRef = "OrganizationalUnitRef";
        public const string OrganizationalUnitName = "OrganizationalUnitName";
        public const string PrincipalUserRef = "PrincipalUserRef";
        public const string PrincipalUserFirstName = "PrincipalUserFirstName";
        public const string PrincipalUserLastName = "PrincipalUserLastName";
        public const string EmpirumClientId = "EmpirumClientId";
        public const string OSPlatform = "OSPlatform";
        public const string OSVersion = "OSVersion";
        /// <summary>
        /// These device rollout names follow the software class's UEMObject rollout names, with
        /// Devices or Device in place of Objects or Object, and they add a Progress column for
        /// active groups that the software class lacks.
        /// </summary>
        public const string UEMDevicesInstalledCountInActiveGroups = "UEMDevicesInstalledCountInActiveGroups";
        public const string UEMDevicesTotalCountInActiveGroups = "UEMDevicesTotalCountInActiveGroups";
        public const string UEMDevicesProgressInActiveGroups = "UEMDevicesProgressInActiveGroups";
        public const string UEMDevicesInstalledCountInTargetGroupCalculated = "UEMDevicesInstalledCountInTargetGroupCalculated";
        public const string UEMDevicesTotalCountInTargetGroupCalculated = "UEMDevicesTotalCountInTargetGroupCalculated";
        public const string UEMDeviceRolloutProgressGeneralInstall = "UEMDeviceRolloutProgressGeneralInstall";
        public const string UEMDeviceRolloutProgressGeneralTotal = "UEMDeviceRolloutProgressGeneralTotal";
        public const string UEMDeviceRolloutProgressGeneralProgress = "UEMDeviceRolloutProgressGeneralProgress";
        public const string OwnershipPickup = "OwnershipPickup";
        public const string ManagementTypePickup = "ManagementTypePickup";
        /// <summary>
        /// Only ManagementType has a Str column beside its Pickup column; Ownership, Status and
        /// Type have the Pickup column alone.
        /// </summary>
        public const string ManagementTypeStr = "ManagementTypeStr";
        public const string StatusPickup = "StatusPickup";
        public const string TypePickup = "TypePickup";
    }
}
