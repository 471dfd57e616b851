// Stand-in for the application platform (workflow activity runtime): a designer-side type only, so the stub assembly loads without WF4.
namespace Valnonex.Workflows.Activities
{
    public class AddJournalEntry
    {
        public const string PropertyName_EntryType = "EntryType";
        public const string PropertyName_Parameters = "Parameters";
        public const string PropertyName_ParametersState = "ParametersState";
    }
}
