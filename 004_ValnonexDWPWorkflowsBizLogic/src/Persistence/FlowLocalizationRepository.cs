/*
 * Looks up the translation of one localized string for the current thread culture. All
 * translations of the string are read in one query, then matched in memory against the culture and
 * its parents.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using Valnonex.DWP.Workflows.Contracts.Persistence;
using Valnonex.Pandora.Contracts.Internationalization;
using Valnonex.Persistence.Contracts;

namespace Valnonex.DWP.Workflows.Persistence
{
    /// <summary>
    /// Localized strings of the designer (class PDRLocalizationStringClassBase, translations in its -CI table: Value per
    /// LCID). The current culture wins, then its parents, then English (LCID 9).
    /// </summary>
    public class FlowLocalizationRepository : IFlowLocalizationRepository
    {
        private const string ClassName = "PDRLocalizationStringClassBase";
        private readonly IDbProvider _dbProvider;

        public FlowLocalizationRepository(IDbProvider dbProvider)
        {
            _dbProvider = dbProvider;
        }

        public LocalizationStringValue GetLocalization(Guid localizationId)
        {
            var translations = _dbProvider.ExecuteQuery($"SELECT LCID, Value FROM [{ClassName}-CI] WHERE Owner = @id", ("@id", localizationId))
                .Rows.Cast<System.Data.DataRow>()
                .Select(r => new LocalizationStringValue { Lcid = Convert.ToInt32(r["LCID"]), Value = r["Value"] as string })
                .ToList();
            // Walks up the parent chain and stops at the invariant culture: for de-AT it tries
            // de-AT, then de. When the current culture is itself invariant, no culture is tried.
            for (var culture = Thread.CurrentThread.CurrentCulture; culture.LCID != CultureInfo.InvariantCulture.LCID; culture = culture.Parent)
            {
                var match = translations.FirstOrDefault(t => t.Lcid == culture.LCID);
                if (match != null)
                    return match;
            }
            // Yields null when nothing matches, including when the string has no translations at
            // all; duplicate LCIDs resolve to the first row read.
            return translations.FirstOrDefault(t => t.Lcid == 9);
        }
    }
}
