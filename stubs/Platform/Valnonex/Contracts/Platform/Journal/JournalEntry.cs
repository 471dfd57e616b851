// Stand-in for the application platform: one journal entry of an object (kind, author, text, parameters).
using System;

namespace Valnonex.Contracts.Platform.Journal
{
    public class JournalEntry
    {
        public JournalEntry(Guid objectId, Guid typeId, int action)
        {
            ObjectID = objectId;
            TypeID = typeId;
            Action = action;
        }

        public Guid ObjectID { get; }
        public Guid TypeID { get; }
        public int Action { get; }
        public Guid Creator { get; set; }
        public string Comments { get; set; }
        public bool VisibleInPortal { get; set; }
        public bool Publish { get; set; }
        public JournalEntryParameterCollection Parameters { get; } = new JournalEntryParameterCollection();
    }
}
