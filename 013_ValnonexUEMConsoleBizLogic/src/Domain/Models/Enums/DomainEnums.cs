using System.ComponentModel;

namespace Valnonex.UEMConsole.Domain.Models.Enums
{
    public enum UEMManagementSystemTypeDomain
    {
        NotFound = 0,
        Empirum = 1,
        Silverback = 2,
        Composite = 3
    }

    public enum UEMAssignmentGroupStatusDomain
    {
        InEditing = 0,
        Inactive = 1,
        ReadyForActivation = 2
    }

    /// <summary>
    /// When a rollout starts: at once, or at a given date. The date mode is named in three ways by
    /// the callers; all mean the same stored value 2.
    /// </summary>
    public enum UEMAssignmentGroupRolloutStartmodeDomain
    {
        Immediately = 1,
        DateTime = 2,
        Date = DateTime,
        SpecificDate = DateTime
    }

    /// <summary>
    /// When a rollout ends: never, or at a given date (stored value 1).
    /// </summary>
    public enum UEMAssignmentGroupRolloutEndmodeDomain
    {
        Indefinitely = 0,
        DateTime = 1,
        Date = DateTime,
        SpecificDate = DateTime
    }

    public enum UEMDeviceOSPlatformDomain
    {
        [Description("Windows")]
        Windows = 0,
        [Description("Android")]
        Android = 1,
        [Description("iOS")]
        IOS = 2,
        [Description("macOS")]
        MacOS = 3
    }

    public enum UEMDeviceTypeDomain
    {
        Desktop = 0,
        Notebook = 1,
        Tablet = 2,
        Phone = 3
    }

    public enum UEMDeviceOwnershipDomain
    {
        Corporate = 0,
        Employee = 1
    }

    public enum UEMDeviceStatusDomain
    {
        Active = 0,
        Inactive = 1
    }

    public enum UEMEwcPasswordStyleDomain
    {
        Plain = 0,
        Encrypted = 1
    }
}
