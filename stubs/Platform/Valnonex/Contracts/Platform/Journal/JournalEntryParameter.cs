// Stand-in for the application platform: a journal entry parameter holding a plain value.
namespace Valnonex.Contracts.Platform.Journal
{
    public class JournalEntryParameter : JournalEntryParameterBase
    {
        public JournalEntryParameter(string name, object value) : base(name)
        {
            Value = value;
        }

        public object Value { get; }

        public override object StoredValue => Value;
    }
}
