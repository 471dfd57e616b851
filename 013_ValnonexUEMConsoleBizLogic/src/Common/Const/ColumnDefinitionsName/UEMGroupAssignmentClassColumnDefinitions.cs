namespace Valnonex.UEMConsole.Common.Const.ColumnDefinitionsName.cs
{
    /// <summary>
    /// Column names of the assignment group class.
    /// </summary>
    public static class UEMGroupAssignmentClassColumnDefinitions
    {
        public const string ObjectID = "ObjectID";
        public const string ID = "ID";
    }
}
