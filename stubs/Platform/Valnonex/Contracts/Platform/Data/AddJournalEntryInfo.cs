// Stand-in for the application platform.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;

namespace Valnonex.Contracts.Platform.Data
{
    public class AddJournalEntryInfo
    {
        public Guid TypeId { get; set; }
        public Guid ObjectId { get; set; }
        public string Comments { get; set; }
        public Guid Creator { get; set; }
        public int EntryType { get; set; }
        public bool VisibleInPortal { get; set; }
        public bool SkipRaiseCoRuEvent { get; set; }
        public bool Publish { get; set; }
        public int? CreationType { get; set; }
        public Valnonex.Contracts.Platform.Journal.JournalEntryParameterBase[] Parameters { get; set; }
    }
}
