/*
 * Describes a device of the service store: its identity, inventory, location, operating system,
 * owner, status, management data and rollout progress values.
 */
using System;
using Valnonex.UEMConsole.Domain.Models.Enums;
using Valnonex.UEMConsole.Domain.Models.RolloutProgress;

namespace Valnonex.UEMConsole.Domain.Models
{
    public class UEMDeviceDomain : UEMBaseObjectDomain
    {
        public string Name { get; set; }
        public string Domain { get; set; }
        public string SerialNumber { get; set; }
        public string InventoryNumber { get; set; }
        /// <summary>
        /// Not nullable, so an unset value reads as DateTime.MinValue.
        /// </summary>
        public DateTime LastSeen { get; set; }
        public string Location { get; set; }
        public string Model { get; set; }
        public string OSPlatform { get; set; }
        public string OSVersion { get; set; }
        /// <summary>
        /// Nullable, like the int? that IEmpirumEndpointService.GetClientId returns.
        /// </summary>
        public int? EmpirumClientId { get; set; }
        public Guid? OrganizationalUnit { get; set; }
        public string OrganizationalUnitName { get; set; }
        public Guid? PrincipalUser { get; set; }
        public string PrincipalUserName { get; set; }
        public UEMDeviceTypeDomain? TypeValue { get; set; }
        public UEMDeviceOwnershipDomain? OwnershipValue { get; set; }
        public UEMDeviceStatusDomain? StatusValue { get; set; }
        /// <summary>
        /// The enum and the text are separate properties; neither is derived from the other here.
        /// </summary>
        public UEMManagementSystemTypeDomain? ManagementTypeValue { get; set; }
        public string ManagementTypeString { get; set; }
        public UEMBaseRolloutProgressValuesDomain RolloutProgressValues { get; set; }
        public string SPSTypeName { get; set; }
    }
}
