// Stand-in for the application platform: journal entry types of the legacy service manager.
namespace talnerex.SPS.Contracts.ServiceManager.DataContracts
{
    public enum JournalEntryType
    {
        ChangeTemplateChanged = 160,
        TypeOfChangeChanged = 161
    }
}
