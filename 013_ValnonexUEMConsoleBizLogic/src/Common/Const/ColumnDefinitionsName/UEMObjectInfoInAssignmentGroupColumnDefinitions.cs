/*
 * Holds the column names of the rows that track a software's rollout progress within each
 * assignment group; each constant's value is spelled exactly as its name.
 */
namespace Valnonex.UEMConsole.Common.Const.ColumnDefinitionsName.cs
{
    /// <summary>
    /// Column names of the per-group rollout progress rows of a software.
    /// </summary>
    public static class UEMObjectInfoInAssignmentGroupColumnDefinitions
    {
        /// <summary>
        /// These eight names and values match the device counterpart,
        /// UEMDeviceInfoInAssignmentGroupColumnDefinitions, one for one.
        /// </summary>
        public const string ObjectID = "ObjectID";
        public const string ID = "ID";
        public const string Total = "Total";
        public const string Installed = "Installed";
        public const string Progress = "Progress";
        public const string IsErrorOccured = "IsErrorOccured";
        public const string UEMAssignmentGroup = "UEMAssignmentGroup";
        public const string UEMAssignmentGroupObjectID = "UEMAssignmentGroupObjectID";
    }
}
