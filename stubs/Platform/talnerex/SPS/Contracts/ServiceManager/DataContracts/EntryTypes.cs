// Stand-in for the application platform: journal entry types of the service manager.
namespace talnerex.SPS.Contracts.ServiceManager.DataContracts
{
    public static class EntryTypes
    {
        public const int MarkedAsKnownError = 230;
        public const int UnmarkedAsKnownError = 231;
    }
}
