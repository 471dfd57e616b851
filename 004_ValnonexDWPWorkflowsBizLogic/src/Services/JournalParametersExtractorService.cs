/*
 * Lists the placeholder names used in a journal entry type's header and body templates. The
 * templates of every entry type are read once, on first use, from the SPSJournalEntryPickupType
 * enumeration. They are kept in a dictionary keyed by the entry's integer value. Extraction looks
 * up that value and returns the text inside each pair of braces.
 */
using Valnonex.Common;
using Valnonex.DWP.Workflows.Contracts.Services;
using Valnonex.Persistence.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Data;

namespace Valnonex.DWP.Workflows.BizLogic.Services
{
    public class JournalParametersExtractorService : IJournalParametersExtractorService
    {
        private readonly Lazy<Dictionary<int, (string Header, string Body)>> _journalEntryTemplateCache;

        public JournalParametersExtractorService(IEnumerationProvider enumerationProvider)
        {
            // A Value that cannot be parsed becomes -1, and missing templates become empty
            // strings. Two rows with the same parsed value make ToDictionary throw when the cache
            // is first built.
            _journalEntryTemplateCache = new Lazy<Dictionary<int, (string Header, string Body)>>(() =>
                enumerationProvider.GetEnumeration("SPSJournalEntryPickupType").Rows.Cast<DataRow>()
                    .Select(row =>
                        new { Value = Valnonex.Common.ConvertHelper.ParseInt(row["Value"], -1), Header = ConvertHelper.ParseString(row["HeaderTemplate"], ""), Body = ConvertHelper.ParseString(row["BodyTemplate"], "") }
                    )
                    .ToDictionary(item => item.Value, item => (item.Header, item.Body))
            );
        }

        /// <summary>
        /// Example: header "Entry {User}" and body "Moved {Item}" give ["User", "Item"]. The lazy
        /// match stops at the first closing brace, duplicates are kept, and the order follows the
        /// text.
        /// </summary>
        public List<string> ExtractParameters(int value)
        {
            // An unknown value throws a PandoraException instead of returning an empty list.
            if (!_journalEntryTemplateCache.Value.TryGetValue(value, out var journalEntry))
            {
                throw new PandoraException($"Journal entry with value {value} not found.");
            }

            // Combine the Header and Body and search for text within '{}'
            return Regex.Matches(journalEntry.Header + " " + journalEntry.Body, @"\{(.*?)\}")
                .Cast<Match>()
                .Where(match => match.Success && match.Groups.Count > 1)
                .Select(match => match.Groups[1].Value)
                .ToList();
        }
    }
}
