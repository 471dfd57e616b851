namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// CreateAndEdit is the 0 default; None is 3, not zero.
    /// </summary>
    public enum ContentWidgetDialogPurpose
    {
        CreateAndEdit = 0,
        Create = 1,
        Edit = 2,
        None = 3,
        // Members the business logic (part 007) uses.
        Wizard = 1000,
        WizardCreate = 1001,
    }
}
