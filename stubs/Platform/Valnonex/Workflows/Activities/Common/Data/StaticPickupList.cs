// Stand-in for the application platform (workflow activity runtime).
namespace Valnonex.Workflows.Activities.Common.Data
{
    /// <summary>Class names of the platform's fixed pick-lists.</summary>
    public static class StaticPickupList
    {
        public const string SPSJournalEntryPickupType = "SPSJournalEntryPickupType";
        public const string PLSLProcessPickupRelationType = "PLSLProcessPickupRelationType";
    }
}
