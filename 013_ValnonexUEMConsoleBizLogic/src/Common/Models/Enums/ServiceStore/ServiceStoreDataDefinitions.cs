/*
 * ToDescriptionString turns a member into the class name in its Description attribute, and
 * ServiceStoreASQLQueryContainer uses that name as the BaseClass it reads. An alias without an
 * attribute still resolves, because the lookup matches fields by value and takes the first
 * description it finds.
 */
using System.ComponentModel;

namespace Valnonex.UEMConsole.Common.Models.Enums.ServiceStore
{
    /// <summary>
    /// The data definitions (classes) the module reads and writes; the description is the class
    /// name. Names that callers spell differently for the same class share one value.
    /// </summary>
    public enum ServiceStoreDataDefinitions
    {
        [Description("SPSComputerClassBase")]
        ComputerClassBase = 0,
        /// <summary>
        /// DEVICES and Device both equal 0, so either one resolves to SPSComputerClassBase through
        /// ComputerClassBase's attribute.
        /// </summary>
        DEVICES = ComputerClassBase,
        Device = ComputerClassBase,

        [Description("UEMGroupAssignmentClass")]
        UEMGroupAssignmentClass = 1,
        ASSIGNMENT_GROUPS = UEMGroupAssignmentClass,

        [Description("UEMDeviceInfoInAssignmentGroupClass")]
        UEMDeviceInfoInAssignmentGroupClass = 2,
        DEVICE_INFO_IN_ASSIGNMENT_GROUP = UEMDeviceInfoInAssignmentGroupClass,

        [Description("UEMObjectInfoInAssignmentGroupClass")]
        UEMObjectInfoInAssignmentGroupClass = 3,
        UEMObjectInfoInGroup = UEMObjectInfoInAssignmentGroupClass,

        [Description("UEMGroupRolloutProgressGeneralClass")]
        cs_UEMGroupRolloutProgressGeneralClass = 4,

        /// <summary>
        /// This member resolves to SPSArticleClassBase, a class name unlike the member's own name.
        /// </summary>
        [Description("SPSArticleClassBase")]
        UEMObjectsStorage = 5,
        UEMObjectsForCalculateAssignmentGroupsProgress = UEMObjectsStorage,

        [Description("UEMObjectRolloutProgressGeneralClass")]
        UEMObjectsRolloutProgressGeneral = 6,

        [Description("UEMDeviceRolloutProgressGeneralClass")]
        DeviceRolloutProgressGeneral = 7,

        [Description("UEMGroupContainsObjectAssignmentFile")]
        UEMGroupContains__ObjectAssignment_File = 8
    }
}
