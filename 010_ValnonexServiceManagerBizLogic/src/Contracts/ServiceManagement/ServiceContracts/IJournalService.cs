/*
 * Declares a single member that adds a journal entry and returns its Guid.
 */
using System;
using Valnonex.Contracts.Platform.Data;

namespace Valnonex.Contracts.ServiceManagement.ServiceContracts
{
    public interface IJournalService
    {
        Guid AddJournalEntry(AddJournalEntryInfo info);
    }
}
