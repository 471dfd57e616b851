namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// What applying a catalogue template does to the selected software.
    /// </summary>
    public enum ApplySoftwareTemplateAction
    {
        Ignore = 0,
        ResetToTemplate = 1,
        MergeWithTemplate = 2,
    }
}
