/*
 * Holds the rollout summary's column names as string constants equal to their identifiers.
 */
namespace Valnonex.UEMConsole.Common.Const.ColumnDefinitionsName.cs
{
    /// <summary>
    /// Column names of the per-group rollout summary.
    /// </summary>
    public static class UEMGroupRolloutProgressGeneralClassColumnDefinition
    {
        public const string ObjectID = "ObjectID";
        public const string ID = "ID";
        public const string FullyComplete = "FullyComplete";
        public const string PartialyComplete = "PartialyComplete";
        public const string NotStarted = "NotStarted";
        /// <summary>
        /// Each of the three states also has a column with the Absolute suffix, giving six state
        /// columns beside ObjectID and ID.
        /// </summary>
        public const string FullyCompleteAbsolute = "FullyCompleteAbsolute";
        public const string PartialyCompleteAbsolute = "PartialyCompleteAbsolute";
        public const string NotStartedAbsolute = "NotStartedAbsolute";
    }
}
