using System;
using Valnonex.UEMConsole.Contracts.Models.Enums.Empirum;
using Valnonex.UEMConsole.Domain.Models;

namespace Valnonex.UEMConsole.Contracts.Models.Actions.Empirum
{
    /// <summary>
    /// What a device activation updates. Names the callers use for the same part share one value.
    /// </summary>
    [Flags]
    public enum EmpirumActivationFlags
    {
        None = 0,
        Inventory = 1,
        OS = 2,
        OsDistribution = OS,
        PXE = 4,
        Software = 8,
        SoftwareDistribution = Software
    }

    public enum ActivationScope
    {
        Client = 0,
        Local = 1
    }

    /// <summary>
    /// A request to switch one device on or off.
    /// </summary>
    public class EmpirumActivationDeviceData
    {
        public EmpirumActivationDeviceData(EmpirumActionType action, UEMDeviceDomain device, string groupId, ActivationScope scope, EmpirumActivationFlags flags)
        {
            Action = action;
            Device = device;
            GroupId = groupId;
            Scope = scope;
            Flags = flags;
        }

        public EmpirumActionType Action { get; set; }
        public UEMDeviceDomain Device { get; set; }
        public string GroupId { get; set; }
        public ActivationScope Scope { get; set; }
        public EmpirumActivationFlags Flags { get; set; }

        /// <summary>
        /// "runnow" or a start time "dd.MM.yyyy HH:mm:ss"; null leaves it out.
        /// </summary>
        public string Wol { get; set; }
    }
}
