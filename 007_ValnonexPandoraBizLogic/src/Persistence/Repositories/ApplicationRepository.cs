/*
 * Reads every application row sorted by Position and maps each row to an ApplicationItem, turning
 * NULL columns into neutral values.
 */
using System;
using System.Data;
using System.Linq;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.Search;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence
{
    /// <summary>Applications from class PDRApplicationClassBase (the title in the culture 9 column Title).</summary>
    public class ApplicationRepository : IApplicationRepository
    {
        private readonly IDbProvider _dbProvider;

        public ApplicationRepository(IDbProvider dbProvider)
        {
            _dbProvider = dbProvider;
        }

        /// <summary>
        /// Only the single Title column is read, so Titles always holds exactly one entry, under
        /// key 9. A NULL Position becomes 0 and a NULL NavigationItem stays null. A NULL
        /// SearchEngine becomes the enum's default, and a NULL HamletSearchEnabled or IsPortal
        /// becomes false. Position and SearchEngine go through Convert.ToInt32, so any numeric
        /// column type is accepted.
        /// </summary>
        public ApplicationItem[] Get() =>
            _dbProvider.GetUnsecureData("PDRApplicationClassBase", "[Expression-ObjectID] AS Id, Name, Title, Icon, Position, Url, NavigationItem, SearchEngine, HamletSearchEnabled, IsPortal",
                new QueryOptions { OrderBy = new[] { new Order { Column = "Position" } } },
                r => new ApplicationItem
                {
                    Id = r.Field<Guid>("Id"),
                    Name = r.Field<string>("Name"),
                    Titles = new System.Collections.Generic.Dictionary<int, string> { { 9, r.Field<string>("Title") } },
                    Icon = r.Field<string>("Icon"),
                    Position = r.IsNull("Position") ? 0 : Convert.ToInt32(r["Position"]),
                    Url = r.Field<string>("Url"),
                    NavigationItem = r.IsNull("NavigationItem") ? (Guid?)null : r.Field<Guid>("NavigationItem"),
                    SearchEngine = r.IsNull("SearchEngine") ? default(SearchEngineType) : (SearchEngineType)Convert.ToInt32(r["SearchEngine"]),
                    HamletSearchEnabled = !r.IsNull("HamletSearchEnabled") && Convert.ToBoolean(r["HamletSearchEnabled"]),
                    IsPortal = !r.IsNull("IsPortal") && Convert.ToBoolean(r["IsPortal"]),
                });
    }
}
