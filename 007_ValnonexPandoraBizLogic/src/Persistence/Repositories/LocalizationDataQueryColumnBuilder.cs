/*
 * Keeps the distinct, nonzero LCIDs of the system cultures. They are read on first use and reread
 * whenever a rebuild is requested.
 */
using System;
using System.Data;
using System.Linq;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence
{
    /// <summary>The system cultures (class SPSSystemCultureClassBase) the localized data query columns are built for.</summary>
    public class LocalizationDataQueryColumnBuilder : ILocalizationDataQueryColumnBuilder
    {
        private readonly IDbProvider _dbProvider;
        /// <summary>
        /// Null until Cultures is first read or a rebuild runs.
        /// </summary>
        private int[] _cultures;

        public LocalizationDataQueryColumnBuilder(IDbProvider dbProvider)
        {
            _dbProvider = dbProvider;
        }

        public int[] Cultures => _cultures ?? (_cultures = Load());

        public void RebuildLocalizationQueryColumnSet() => _cultures = Load();

        /// <summary>
        /// Null Lcid values map to 0 and are dropped along with real zeros, and duplicates are
        /// removed.
        /// </summary>
        private int[] Load() =>
            _dbProvider.GetUnsecureData("SPSSystemCultureClassBase", "Lcid", (string)null, r => r.IsNull("Lcid") ? 0 : Convert.ToInt32(r["Lcid"]))
                .Where(l => l != 0).Distinct().ToArray();
    }
}
