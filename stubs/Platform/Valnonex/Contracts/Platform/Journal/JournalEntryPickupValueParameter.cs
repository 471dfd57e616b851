// Stand-in for the application platform: a journal entry parameter holding a value of a pickup list.
namespace Valnonex.Contracts.Platform.Journal
{
    public class JournalEntryPickupValueParameter : JournalEntryParameterBase
    {
        public JournalEntryPickupValueParameter(string name, string pickupClassName, int value) : base(name)
        {
            PickupClassName = pickupClassName;
            Value = value;
        }

        public string PickupClassName { get; }
        public int Value { get; }

        public override object StoredValue => Value;
    }
}
