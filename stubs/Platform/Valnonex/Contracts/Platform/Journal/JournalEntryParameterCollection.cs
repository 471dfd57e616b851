// Stand-in for the application platform: the parameters of a journal entry.
using System.Collections.Generic;
using System.Linq;

namespace Valnonex.Contracts.Platform.Journal
{
    public class JournalEntryParameterCollection : List<JournalEntryParameterBase>
    {
        public void AddStringParameter(string name, string value) => Add(new JournalEntryParameter(name, value));

        public JournalEntryParameterBase GetParameterByName(string name) => this.FirstOrDefault(p => p.Name == name);
    }
}
