/*
 * Finds the default theme and moves the active and fallback flags between themes. GetDefaultTheme
 * looks up the ID with a direct query and then loads the full record. SetActive and SetFallback
 * rewrite the flag on every row, so afterwards only the given theme has it set.
 */
using System;
using System.Data;
using System.Linq;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Pandora.Persistence.Contracts.Entities;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence
{
    public class ThemeRepository : RepositoryBase, IThemeRepository
    {
        private readonly IGenericRecordRepositoryProvider _recordRepositoryProvider;

        public ThemeRepository(IDbProvider dbProvider, IGenericRecordRepositoryProvider recordRepositoryProvider) : base(dbProvider)
        {
            _recordRepositoryProvider = recordRepositoryProvider;
        }

        public ThemeRecord GetDefaultTheme()
        {
            var objectId = DbProvider.GetUnsecureData("PDRThemeClassBase", "[Expression-ObjectID] AS Id", "IsDefault = 1", r => r.Field<Guid>("Id")).FirstOrDefault();
            // An empty Guid means no row has IsDefault = 1, and null is returned.
            return objectId == Guid.Empty ? null : _recordRepositoryProvider.GetRepository<ThemeRecord>("PDRThemeType").Get(objectId);
        }

        public void SetActive(Guid themeId, bool newLook)
        {
            string column = newLook ? "IsActiveForNewLook" : "IsActive";
            // A single statement sets 1 on the matching row and 0 on all others, so an unknown id
            // clears the flag everywhere.
            Sql($"UPDATE PDRThemeClassBase SET {column} = CASE WHEN ID = @id THEN 1 ELSE 0 END", ("@id", themeId));
        }

        public void SetFallback(Guid themeId) =>
            Sql("UPDATE PDRThemeClassBase SET IsFallback = CASE WHEN ID = @id THEN 1 ELSE 0 END", ("@id", themeId));
    }
}
