/*
 * Builds a platform JournalEntry from the request's object id, type id and entry type, copies
 * creator, comments, portal visibility and any parameters onto it, and passes it to
 * JournalManager, returning the Guid that call yields. A null request throws before anything is
 * built.
 */
using System;
using Valnonex.BizLogic.Common.Journal;
using Valnonex.Contracts.Platform.Journal;
using Valnonex.Contracts.ServiceManagement.ServiceContracts;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using Valnonex.Contracts.Platform.Data;

namespace Valnonex.ServiceManager.BizLogic.Services
{
    /// <summary>
    /// Writes the journal entries of activities through the platform journal.
    /// </summary>
    public class JournalService : IJournalService
    {
        public Guid AddJournalEntry(AddJournalEntryInfo info)
        {
            if (info == null) throw new ArgumentNullException(nameof(info));
            var entry = new JournalEntry(info.ObjectId, info.TypeId, info.EntryType)
            {
                Creator = info.Creator,
                Comments = info.Comments,
                VisibleInPortal = info.VisibleInPortal
            };
            // A null Parameters list counts as empty, so the entry gets no parameters.
            foreach (var parameter in info.Parameters ?? new JournalEntryParameterBase[0])
            {
                entry.Parameters.Add(parameter);
            }
            return JournalManager.AddJournalEntry(entry);
        }
    }
}
