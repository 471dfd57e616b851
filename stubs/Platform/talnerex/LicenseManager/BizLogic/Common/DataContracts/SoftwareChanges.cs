// Stand-in for the application platform: the legacy licence-management engine's changes of a software against its catalogue template.
using System;
using System.Collections.Generic;
using System.Linq;

namespace talnerex.LicenseManager.BizLogic.Common.DataContracts
{
    public class SoftwareChanges
    {
        public Guid SoftwareObjectId { get; set; }

        /// <summary>The attributes that differ, with the template's values.</summary>
        public NameValueCollection Attributes { get; set; } = new NameValueCollection();

        public RelationChanges DowngradeFrom { get; set; } = new RelationChanges();
        public RelationChanges DowngradeTo { get; set; } = new RelationChanges();
        public RelationChanges SuiteIncludes { get; set; } = new RelationChanges();
        public RelationChanges IncludedIntoSuite { get; set; } = new RelationChanges();

        /// <summary>The template's multi-fragment rows to insert: class name -> row ID -> column values.</summary>
        public Dictionary<string, Dictionary<Guid, Dictionary<string, object>>> MultiFragmentChangesForInsert { get; set; } = new Dictionary<string, Dictionary<Guid, Dictionary<string, object>>>();

        public bool HasChanges => Attributes.Count > 0 || new[] { DowngradeFrom, DowngradeTo, SuiteIncludes, IncludedIntoSuite }.Any(r => r.ChangedItems.Count > 0)
            || MultiFragmentChangesForInsert.Values.Any(rows => rows.Count > 0);
    }
}
