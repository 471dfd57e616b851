// Stand-in for the application platform: a journal entry parameter listing attached files.
using System;

namespace Valnonex.Contracts.Platform.Journal
{
    public class JournalEntryAttachmentParameter : JournalEntryParameterBase
    {
        public JournalEntryAttachmentParameter(string name, Guid[] fileIds) : base(name)
        {
            FileIds = fileIds ?? new Guid[0];
        }

        public Guid[] FileIds { get; }

        public override object StoredValue => string.Join(",", FileIds);
    }
}
