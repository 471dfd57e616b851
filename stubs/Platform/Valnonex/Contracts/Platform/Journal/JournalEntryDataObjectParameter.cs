// Stand-in for the application platform: a journal entry parameter naming a data object (class and fragment).
using System;

namespace Valnonex.Contracts.Platform.Journal
{
    public class JournalEntryDataObjectParameter : JournalEntryParameterBase
    {
        public JournalEntryDataObjectParameter(string name, Guid classId, Guid fragmentId) : base(name)
        {
            ClassID = classId;
            FragmentID = fragmentId;
        }

        public JournalEntryDataObjectParameter(string name, string className, Guid fragmentId)
            : this(name, talnerex.SPS.DataLayer.SPSDataEngineSchemaReader.ClassGetIDFromName(className), fragmentId)
        {
        }

        public Guid ClassID { get; }
        public Guid FragmentID { get; }

        public override object StoredValue => FragmentID;
    }
}
