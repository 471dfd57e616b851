namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// DB query kind
    /// </summary>
    public enum DbSqlRelationKind
    {
        /// <summary>
        /// Definition derived from the model definition 
        /// </summary>
        Model,

        /// <summary>
        /// Definition from database 
        /// </summary>
        Database,

        /// <summary>
        /// Definition forced by user, static text value 
        /// </summary>
        FakeJoin,

        /// <summary>
        /// Definition based file name and file path
        /// </summary>
        Files,

        /// <summary>
        /// Definition based on the physical folder
        /// </summary>
        FilesFolder,
    }
}
