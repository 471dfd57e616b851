/*
 * Caches two maps that Init reads in one pass: application object IDs to names, and widget IDs to
 * the applications whose navigation items open them. Each getter runs Init on first use if its
 * field is still null. Init fills both fields, so later calls serve the cached maps until Init is
 * called again. A missing table or missing column gives an empty map and no query is run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence
{
    /// <summary>
    /// Applications (PDRApplicationClassBase) and the widgets their navigation items open
    /// (PDRNavigationItemClassBase.Application / Widget), read by Init and kept until the next Init.
    /// </summary>
    public class ApplicationRelationsRepository : RepositoryBase, IApplicationRelationsRepository
    {
        private IDictionary<Guid, string> _applications;
        private ILookup<Guid, Guid> _widgetApplications;

        public ApplicationRelationsRepository(IDbProvider dbProvider) : base(dbProvider)
        {
        }

        public void Init()
        {
            // Duplicate object IDs would make ToDictionary throw, so rows are grouped by ID and
            // the first row's name is kept.
            _applications = Stubs.Data.SqlDb.TableExists("PDRApplicationClassBase")
                ? Sql("SELECT [Expression-ObjectID] AS Id, Name FROM PDRApplicationClassBase").Rows.Cast<DataRow>()
                    .GroupBy(r => (Guid)r["Id"]).ToDictionary(g => g.Key, g => g.First()["Name"] as string)
                : new Dictionary<Guid, string>();
            _widgetApplications = Stubs.Data.SqlDb.TableExists("PDRNavigationItemClassBase") && Stubs.Data.SqlDb.Columns("PDRNavigationItemClassBase").IsSupersetOf(new[] { "Application", "Widget" })
                ? Sql("SELECT DISTINCT Widget, Application FROM PDRNavigationItemClassBase WHERE Widget IS NOT NULL AND Application IS NOT NULL").Rows.Cast<DataRow>()
                    .ToLookup(r => (Guid)r["Widget"], r => (Guid)r["Application"])
                : Enumerable.Empty<Guid>().ToLookup(g => g, g => g);
        }

        public IDictionary<Guid, string> GetApplications()
        {
            if (_applications == null) Init();
            return _applications;
        }

        public IEnumerable<Guid> GetWidgetUsedInAppsList(Guid widgetId)
        {
            if (_widgetApplications == null) Init();
            // A lookup yields an empty sequence for an unknown widget, so this returns an empty
            // array instead of failing.
            return _widgetApplications[widgetId].ToArray();
        }
    }
}
