namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base
{
    /// <summary>
    /// The ways an object reference can be chosen in the browse dialog.
    /// </summary>
    public enum RelatedObjectSelectionType
    {
        Static,
        Dynamic,
        Variable,
        Expression
    }
}
