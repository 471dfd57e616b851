// Stand-in for the application platform: journal entry types of recurring activities.
namespace talnerex.ServiceManager.Common
{
    public enum JournalType
    {
        OccurenceCreated = 150
    }
}
