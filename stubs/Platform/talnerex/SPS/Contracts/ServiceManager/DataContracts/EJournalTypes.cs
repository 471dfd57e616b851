// Stand-in for the application platform: journal entry types written when a ticket's values change.
namespace talnerex.SPS.Contracts.ServiceManager.DataContracts
{
    public enum EJournalTypes
    {
        CategoryChanged = 120,
        RecipientRoleChanged = 121
    }
}
