namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.BrowseObject
{
    /// <summary>
    /// Whether an argument is bound to a workflow variable or to a typed expression.
    /// </summary>
    public enum VariableSelectionMode
    {
        Variable,
        Expression
    }

    /// <summary>
    /// Whether a variable is picked from the list or given as an expression.
    /// </summary>
    public enum VariableMethodMode
    {
        Variable,
        Expression
    }
}
