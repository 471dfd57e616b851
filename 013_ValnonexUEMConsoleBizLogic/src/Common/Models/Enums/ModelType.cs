namespace Valnonex.UEMConsole.Common.Models.Enums
{
    /// <summary>
    /// Kinds of objects a relation may start from.
    /// </summary>
    public enum ModelType
    {
        Client = 0,
        ASSIGNMENTGROUP = 1,
        // The same Empirum assignment group, under the name the software relations use.
        EmpirumAssignmentGroup = ASSIGNMENTGROUP,
        Software = 2
    }
}
