// Stand-in for the application platform: a named parameter of a journal entry's text.
namespace Valnonex.Contracts.Platform.Journal
{
    public abstract class JournalEntryParameterBase
    {
        protected JournalEntryParameterBase(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>The value as it is stored with the entry.</summary>
        public abstract object StoredValue { get; }
    }
}
