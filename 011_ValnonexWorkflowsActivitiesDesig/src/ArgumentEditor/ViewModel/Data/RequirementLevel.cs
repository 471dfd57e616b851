namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Data
{
    /// <summary>
    /// How strongly the schema asks for an attribute value when an object is configured.
    /// </summary>
    public enum RequirementLevel
    {
        NoConstraint,
        BusinessRecommended,
        BusinessRequired
    }
}
