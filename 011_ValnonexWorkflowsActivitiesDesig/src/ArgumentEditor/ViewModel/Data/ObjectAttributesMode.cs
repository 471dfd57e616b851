namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Data
{
    /// <summary>
    /// What the object attributes editor configures: a new object, an update of an object or of
    /// its attributes, or the fragments to add or update.
    /// </summary>
    public enum ObjectAttributesMode
    {
        CreateConfigurationItem,
        UpdateConfigurationItem,
        UpdateConfigurationItemAttributes,
        AddMultifragments,
        UpdateMultiFragments
    }
}
