/*
 * Holds the software class's column names as string constants, each equal to its own identifier,
 * so callers name columns by symbol instead of repeating literal text. Since these are const,
 * their values are compiled into every caller, and changing one only takes effect where the
 * callers are rebuilt.
 */
namespace Valnonex.UEMConsole.Common.Const.ColumnDefinitionsName.cs
{
    /// <summary>
    /// Column names of the software (service article) class.
    /// </summary>
    public static class SPSArticleClassBaseColumnDefinitions
    {
        public const string ObjectID = "ObjectID";
        public const string ID = "ID";
        /// <summary>
        /// Installed and total counts come as separate columns, once for active groups and once for
        /// the calculated target group.
        /// </summary>
        public const string UEMObjectsTotalCountInActiveGroups = "UEMObjectsTotalCountInActiveGroups";
        public const string UEMObjectsInstalledCountInActiveGroups = "UEMObjectsInstalledCountInActiveGroups";
        public const string UEMObjectsTotalCountInTargetGroupCalculated = "UEMObjectsTotalCountInTargetGroupCalculated";
        public const string UEMObjectsInstalledCountInTargetGroupCalculated = "UEMObjectsInstalledCountInTargetGroupCalculated";
        public const string UEMObjectRolloutProgressGeneralInstall = "UEMObjectRolloutProgressGeneralInstall";
        public const string UEMObjectRolloutProgressGeneralTotal = "UEMObjectRolloutProgressGeneralTotal";
        public const string UEMObjectRolloutProgressGeneralProgress = "UEMObjectRolloutProgressGeneralProgress";
    }
}
