/*
 * Records a user's edits to objects and their fragments as changes in that user's active
 * configuration project. Each public entry point first checks that the user has an active project.
 * It then builds a top-level Change, plus lists of FragmentChange and RelationChange items, and
 * passes them to UpdateRepository. UpdateRepository picks the first injected collector that
 * accepts the schema name and lets it turn the input into project changes, which are merged,
 * compacted, versioned and saved. Row differences come from comparing DataTables value by value as
 * strings: CI tables are matched by owner and LCID, and their LCID 9 rows are handled separately
 * as pseudo-fragments.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valnonex.Common;
using Valnonex.Hosting.Contracts;
using Valnonex.Persistence.Contracts;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Pandora.Contracts.Security;
using Valnonex.Pandora.Persistence.Contracts.ConfigurationProject;
using Entity = Valnonex.Persistence.Contracts.Entity;
using Valnonex.Contracts.Common.Security;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.DataChanges
{
    public class ConfigurationProjectChangeObserver : ISolutionBuilderChangeObserver
    {
        /// <summary>
        /// Stands in for Guid.Empty in every fragment-level method, so that fragments without an
        /// owning object are recorded against one shared id.
        /// </summary>
        public static readonly Guid GlobalObjectId = new Guid("151B5420-3FC5-4A30-8A76-1619818E84E7");
        /// <summary>
        /// Replaces typeName as the schema name when the object id is GlobalObjectId and the class
        /// name is PDRLocalizationStringClass or PDRLocalizationStringClass-CI, compared
        /// case-insensitively.
        /// </summary>
        public static readonly string GlobalLocalization = @"Global-Localization";
        /// <summary>
        /// UpdateRepository casts these values by number to ConfigurationProjectChangeOperation and
        /// to int for the fragment and relation tuples, so renumbering them changes what the
        /// collectors receive.
        /// </summary>
        protected enum ChangeType
        {
            Update = 1,
            Create = 2,
            Delete = 3
        }

        private readonly IPandoraUserProfile _userProfile;
        private readonly IConfigurationProjectRepository _repository;
        private readonly ILog _logger;
        /// <summary>
        /// Kept in ascending Priority order. UpdateRepository takes the first collector that
        /// accepts a schema, so the lowest Priority value wins when several accept it.
        /// </summary>
        private readonly List<IUpdateChangeCollector> _collectors = new List<IUpdateChangeCollector>();

        public ConfigurationProjectChangeObserver(IPandoraUserProfile userProfile, IConfigurationProjectRepository repository, IDependencyResolver dependencyResolver)
        {
            _userProfile = userProfile;
            _repository = repository;
            // GetAll is resolved once per observer instance, so collectors registered later are
            // not seen by this instance.
            _collectors.AddRange(dependencyResolver.GetAll<IUpdateChangeCollector>().OrderBy(c => c.Priority));
            _logger = LogFactory.GetLog(@"SolutionBuilderChangeSession");
        }

        public bool IsConfigurationProject => true;

        /// <summary>
        /// Every recording method returns without recording anything when this is false.
        /// </summary>
        private bool IsSessionOpened()
        {
            return _repository.UserHasActiveProject(_userProfile.UserId);
        }

        /// <summary>
        /// The top-level change for the affected object. UpdateRepository forwards only Id,
        /// SchemaName, ChangeType, ObjectRecord and ObjectRecordOld to the collector, and only
        /// UpdateData sets the two record properties.
        /// </summary>
        protected class Change
        {
            public Guid Id { get; set; }
            public string SchemaName { get; set; }
            public ChangeType ChangeType { get; set; }
            public String DisplayName { get; set; }
            public String DisplayString { get; set; }
            public DbRecord ObjectRecord { get; set; }
            public DbRecord ObjectRecordOld { get; set; }
        }
        /// <summary>
        /// The attribute names are read from the relation table's extended properties and are used
        /// only to pair rows in GetRelationChanges; only the ids, the change type and the schema
        /// name reach the collector.
        /// </summary>
        protected class RelationChange : Change
        {
            public string InnerAttributeName { get; set; }
            public string OuterAttributeName { get; set; }
            public Guid InnerAttribute { get; set; }
            public Guid OuterAttribute { get; set; }
        }
        /// <summary>
        /// Attributes holds changed column names and is empty for diff-detected creates and
        /// deletes. Owner and Lcid are set only for CI rows, and for pseudo-fragment changes Id
        /// holds the row's owner rather than the row id.
        /// </summary>
        protected class FragmentChange : Change
        {
            public FragmentChange(IEnumerable<string> attributes = null)
            {
                // A null list leaves Attributes empty instead of failing, which is what the
                // parameterless creates and deletes rely on.
                if (attributes != null)
                    Attributes.AddRange(attributes);
            }
            public List<string> Attributes { get; } = new List<string>();
            public Guid? Owner { get; set; }
            public int? Lcid { get; set; }
            public string DisplayExpression { get; set; }
        }

        private void UpdateRepository(Change change, IEnumerable<FragmentChange> rowChanges, IEnumerable<RelationChange> relationChanges)
        {
            // This runs before the collector check, so the active project is loaded even when no
            // collector takes the change.
            var project = _repository.GetActiveProject(_userProfile.UserId);
            // An empty schema name matches no collector. When nothing matches, the change is
            // dropped without logging and nothing is saved.
            var collector = _collectors.Find(c => !string.IsNullOrEmpty(change.SchemaName) && c.CanHandledChange(change.SchemaName));
            if (collector == null)
                return;
            collector.AddChangeProperties(
                change.SchemaName, 
                (ConfigurationProjectChangeOperation) change.ChangeType, 
                change.ObjectRecord, 
                change.ObjectRecordOld, 
                change.Id);
            // The tuple element order must match what the collector expects; ChangeType goes in as
            // its number (Update 1, Create 2, Delete 3).
            collector.AddFragmentChanges(rowChanges.Select(c => (c.Id, c.Attributes, (int)c.ChangeType, c.SchemaName, c.Owner, c.Lcid, c.DisplayExpression)));
            collector.AddRelationChanges(relationChanges.Select(c => (c.Id, c.InnerAttribute, c.OuterAttribute, (int)c.ChangeType, c.SchemaName)));

            collector.Collect(project);
            var changes = collector.GetChanges();
            // ToList forces the lookup now, before AddRange, so Find sees only project changes
            // that existed before this call: the earlier entries whose ObjectId matches a newly
            // created base-class fragment change.
            var addedPseudoFragmentChanges = changes.Where(c => c.Operation == ConfigurationProjectChangeOperation.CREATE
                                                                && c.ArtifactType == ConfigurationProjectChangeArtifactType.BASE_CLASS_FRAGMENT)
                .Select(f => project.Changes.Find(c => c.ObjectId == f.ObjectId)).Where(item => item != null).ToList();

            project.Changes.AddRange(changes);
            var compactor = new ChangeCompactor();
            compactor.CompactChanges(project.Changes);
            // The earlier entries stay in the list while the compactor runs and are removed
            // afterwards by reference. If one is no longer in the list, Remove just returns false.
            addedPseudoFragmentChanges.ForEach(item => project.Changes.Remove(item));

            var versionGenerator = new ChangeVersionGenerator();
            // Versions are generated only after compaction and removal, so they cover exactly the
            // list that is saved.
            versionGenerator.GenerateVersion(project.Changes);

            _repository.SaveChanges(project, _userProfile.UserId);
        }

        /// <summary>
        /// Creation when oldObject is null, deletion when newObject is null, and otherwise an
        /// update with row and relation diffs. If both are null, reading oldObject.Id throws, and
        /// the handler below logs that.
        /// </summary>
        public void UpdateData(DbRecord newObject, DbRecord oldObject)
        {
            try
            {
                if (!IsSessionOpened())
                    return;

                var change = new Change
                {
                    Id = (newObject != null) ? newObject.Id : @oldObject.Id,
                    SchemaName = (newObject != null) ? newObject.EntityName : @oldObject.EntityName,
                };

                var rowChanges = new List<FragmentChange>();
                var relationChanges = new List<RelationChange>();

                if (oldObject == null)
                {
                    change.ChangeType = ChangeType.Create;
                    change.ObjectRecord = newObject;
                }
                else if (newObject == null)
                {
                    change.ChangeType = ChangeType.Delete;
                    change.ObjectRecordOld = oldObject;
                }
                else
                {
                    change.ChangeType = ChangeType.Update;
                    change.ObjectRecord = newObject;
                    change.ObjectRecordOld = oldObject;

                    // Tables are paired by name. A table present only in the new set is skipped,
                    // and one present only in the old set is never visited.
                    var diffSet = newObject.Adapter.ToDataSet();
                    var origSet = oldObject.Adapter.ToDataSet();
                    var origTables = origSet.Tables.Cast<DataTable>().ToArray();

                    foreach (DataTable newTbl in diffSet.Tables)
                    {
                        var origTbl = Array.Find(origTables, tbl => tbl.TableName == newTbl.TableName);
                        if (origTbl == null)
                            continue;

                        // The CI path pairs rows by owner and LCID instead of by row id, and it
                        // also reports LCID 9 pseudo-fragment updates.
                        if (IsCiTable(newTbl.TableName))
                        {
                            rowChanges.AddRange(GetCiRowChanges(
                                newTbl.Rows.Cast<DataRow>().ToArray(),
                                origTbl.Rows.Cast<DataRow>().ToArray()));
                        }
                        else
                        {
                            rowChanges.AddRange(GetRowChanges(
                                newTbl.Rows.Cast<DataRow>().ToArray(),
                                origTbl.Rows.Cast<DataRow>().ToArray()));
                        }
                    }

                    // Relation changes are derived only for updates, and only from the new
                    // object's relation data set.
                    relationChanges.AddRange(GetRelationChanges(newObject));
                }
                UpdateRepository(change, rowChanges, relationChanges);
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed, so the caller never sees a recording
                // failure.
                _logger.Error(@"Recording data update failed.", e);
            }
        }

        public void UpdateFragment(Guid objectId, String typeName, Guid fragmentId, string className, bool isNew, params
            string[] changedAttributes)
        {
            // Returns before the session check when there is nothing to record. A new fragment
            // with no changed attributes still gets through and is recorded as a creation.
            if (changedAttributes.Length == 0 && !isNew)
                return;
            if (objectId == Guid.Empty)
                objectId = GlobalObjectId;
            try
            {
                if (!IsSessionOpened())
                    return;

                // The owning object is always recorded as updated; the fragment entry carries the
                // create or update. Example: an empty objectId with className
                // "pdrlocalizationstringclass-ci" gives schema Global-Localization, and any other
                // class keeps typeName.
                var change = new Change
                {
                    Id = objectId,
                    SchemaName = (objectId == GlobalObjectId && (className.Equals(@"PDRLocalizationStringClass", StringComparison.InvariantCultureIgnoreCase) ||
                        className.Equals(@"PDRLocalizationStringClass-CI", StringComparison.InvariantCultureIgnoreCase))) ? GlobalLocalization : typeName,
                    ChangeType = ChangeType.Update
                };

                var rowChanges = new List<FragmentChange>();

                // isNew takes precedence, so a new fragment is recorded as a Create that also
                // carries the changed attribute names.
                if (isNew)
                    rowChanges.Add(new FragmentChange(changedAttributes)
                    {
                        SchemaName = className,
                        Id = fragmentId,
                        ChangeType = ChangeType.Create
                    });
                else if (changedAttributes.Length != 0)
                    rowChanges.Add(new FragmentChange(changedAttributes)
                    {
                        SchemaName = className,
                        Id = fragmentId,
                        ChangeType = ChangeType.Update
                    });
                UpdateRepository(change, rowChanges, new List<RelationChange>());
            }
            catch (Exception e)
            {
                _logger.Error(@"Recording fragment update failed.", e);
            }
        }

        /// <summary>
        /// Records the attribute changes of a CI fragment, or its creation when the fragment is new.
        /// </summary>
        /// <param name="objectId">The affected object id.</param>
        /// <param name="typeName">The affected class name.</param>
        /// <param name="fragmentId">The affected fragment id.</param>
        /// <param name="owner">The fragment owner.</param>
        /// <param name="lcid">The fragment localization.</param>
        /// <param name="className">The fragment class name.</param>
        /// <param name="isNew">Whether the fragment is new.</param>
        /// <param name="changedAttributes">The changed attribute names.</param>
        public void UpdateCiFragment(Guid objectId, String typeName, Guid fragmentId, Guid owner,
            int lcid, string className, bool isNew, params string[] changedAttributes)
        {
            // New CI fragments are handed to AddCiFragment, which drops changedAttributes; that
            // method substitutes GlobalObjectId itself, so the substitution below is not needed on
            // this path.
            if (isNew)
            {
                AddCiFragment(objectId, typeName, fragmentId, owner, lcid, className);
                return;
            }
            // An update with no changed attributes records nothing, and this check runs before the
            // session check.
            if (changedAttributes.Length == 0)
                return;
            if (objectId == Guid.Empty)
                objectId = GlobalObjectId;
            try
            {
                if (!IsSessionOpened())
                    return;

                var change = new Change
                {
                    Id = objectId,

                    SchemaName = (objectId == GlobalObjectId && (className.Equals(@"PDRLocalizationStringClass", StringComparison.InvariantCultureIgnoreCase) ||
                                                                 className.Equals(@"PDRLocalizationStringClass-CI", StringComparison.InvariantCultureIgnoreCase))) ? GlobalLocalization : typeName,
                    ChangeType = ChangeType.Update
                };

                // Owner and Lcid are set so the collector receives which owner and localization
                // the updated CI row belongs to.
                var rowChanges = new List<FragmentChange>
                {
                    new FragmentChange(changedAttributes)
                    {
                        SchemaName = className,
                        Id = fragmentId,
                        Owner = owner,
                        Lcid = lcid,
                        ChangeType = ChangeType.Update
                    }
                };

                UpdateRepository(change, rowChanges, new List<RelationChange>());
            }
            catch (Exception e)
            {
                _logger.Error(@"Recording CI fragment update failed.", e);
            }
        }
        /// <summary>
        /// Records a new non-CI fragment as a fragment-level Create under an updated owning object,
        /// with no attribute list.
        /// </summary>
        public void AddFragment(Guid objectId, String typeName, Guid fragmentId, String className)
        {
            if (objectId == Guid.Empty)
                objectId = GlobalObjectId;
            try
            {
                if (!IsSessionOpened())
                    return;

                var change = new Change
                {
                    Id = objectId,
                    SchemaName = (objectId == GlobalObjectId && (className.Equals(@"PDRLocalizationStringClass", StringComparison.InvariantCultureIgnoreCase) ||
                                  className.Equals(@"PDRLocalizationStringClass-CI", StringComparison.InvariantCultureIgnoreCase))) ? GlobalLocalization : typeName,
                    ChangeType = ChangeType.Update
                };

                var rowChanges = new List<FragmentChange>
                {
                    new FragmentChange
                    {
                        SchemaName = className,
                        Id = fragmentId,
                        ChangeType = ChangeType.Create
                    }
                };
                UpdateRepository(change, rowChanges, new List<RelationChange>());
            }
            catch (Exception e)
            {
                _logger.Error(@"Recording fragment add failed.", e);
            }
        }
        /// <summary>
        /// Like AddFragment, but the fragment entry also carries the owner and LCID of the new CI
        /// row.
        /// </summary>
        public void AddCiFragment(Guid objectId, String typeName, Guid fragmentId, Guid owner, int lcid,
            string className)
        {
            if (objectId == Guid.Empty)
                objectId = GlobalObjectId;
            try
            {
                if (!IsSessionOpened())
                    return;

                var change = new Change
                {

                    Id = objectId,
                    SchemaName = (objectId == GlobalObjectId && (className.Equals(@"PDRLocalizationStringClass", StringComparison.InvariantCultureIgnoreCase) ||
                                  className.Equals(@"PDRLocalizationStringClass-CI", StringComparison.InvariantCultureIgnoreCase))) ? GlobalLocalization : typeName,
                    ChangeType = ChangeType.Update
                };

                var rowChanges = new List<FragmentChange>
                {
                    new FragmentChange
                    {
                        SchemaName = className,
                        Id = fragmentId,
                        Owner = owner,
                        Lcid = lcid,
                        ChangeType = ChangeType.Create
                    }
                };

                UpdateRepository(change, rowChanges, new List<RelationChange>());
            }
            catch (Exception e)
            {
                _logger.Error(@"Recording CI fragment add failed.", e);
            }
        }
        /// <summary>
        /// Records removal of a non-CI fragment as a fragment-level Delete under an updated owning
        /// object.
        /// </summary>
        public void DeleteFragment(Guid objectId, String typeName, Guid fragmentId, String className)
        {
            if (objectId == Guid.Empty)
                objectId = GlobalObjectId;
            try
            {
                if (!IsSessionOpened())
                    return;

                var change = new Change
                {
                    Id = objectId,
                    SchemaName = (objectId == GlobalObjectId && (className.Equals(@"PDRLocalizationStringClass", StringComparison.InvariantCultureIgnoreCase) ||
                                  className.Equals(@"PDRLocalizationStringClass-CI", StringComparison.InvariantCultureIgnoreCase))) ? GlobalLocalization : typeName,
                    ChangeType = ChangeType.Update
                };

                var rowChanges = new List<FragmentChange>
                {
                    new FragmentChange
                    {
                        SchemaName = className,
                        Id = fragmentId,
                        ChangeType = ChangeType.Delete
                    }
                };

                UpdateRepository(change, rowChanges, new List<RelationChange>());
            }
            catch (Exception e)
            {
                _logger.Error(@"Recording fragment deletion failed.", e);
            }
        }
        /// <summary>
        /// Like DeleteFragment, but the entry also carries the owner and LCID of the removed CI
        /// row.
        /// </summary>
        public void DeleteCiFragment(Guid objectId, String typeName, Guid fragmentId, Guid owner, int lcid,
            string className)
        {
            if (objectId == Guid.Empty)
                objectId = GlobalObjectId;
            try
            {
                if (!IsSessionOpened())
                    return;
                var change = new Change
                {
                    Id = objectId,
                    SchemaName = (objectId == GlobalObjectId && (className.Equals(@"PDRLocalizationStringClass", StringComparison.InvariantCultureIgnoreCase) ||
                                  className.Equals(@"PDRLocalizationStringClass-CI", StringComparison.InvariantCultureIgnoreCase))) ? GlobalLocalization : typeName,
                    ChangeType = ChangeType.Update
                };

                var rowChanges = new List<FragmentChange>
                {
                    new FragmentChange
                    {
                        SchemaName = className,
                        Id = fragmentId,
                        Owner = owner,
                        Lcid = lcid,
                        ChangeType = ChangeType.Delete
                    }
                };

                UpdateRepository(change, rowChanges, new List<RelationChange>());
            }
            catch (Exception e)
            {
                _logger.Error(@"Recording CI fragment deletion failed.", e);
            }
        }
        /// <summary>
        /// Records deletion of a whole object. Unlike the fragment methods, there is no Guid.Empty
        /// substitution or localization schema mapping, and the collector gets only the id, the
        /// schema name and empty fragment and relation lists.
        /// </summary>
        public void DeleteObject(Guid objectId, String typeName, String displayName = null)
        {
            try
            {
                if (!IsSessionOpened())
                    return;
                var change = new Change
                {
                    Id = objectId,
                    SchemaName = typeName,
                    ChangeType = ChangeType.Delete
                };

                UpdateRepository(change, new List<FragmentChange>(), new List<RelationChange>());
            }
            catch (Exception e)
            {
                _logger.Error(@"Recording data deletion failed.", e);
            }
        }

        /// <summary>
        /// The session check sits outside any try block here, so exceptions raised below, such as
        /// invalid casts or duplicate keys, reach the caller instead of being logged.
        /// </summary>
        public void UpdatePickupData(ObjectClassSchema classSchema, DataTable original, DataTable current)
        {
            if (!IsSessionOpened())
                return;

            // Removes these columns from both caller-supplied tables, which changes the caller's
            // tables. That keeps them out of the column comparison, so they never show up as
            // changed attributes.
            var removeColumns = new[] { "DisplayExpression", "TimeStamp" };
            foreach (var columnName in removeColumns)
            {
                var column = original.Columns.OfType<DataColumn>().FirstOrDefault(c => c.ColumnName == columnName);
                if (column != null)
                    original.Columns.Remove(column);
                column = current.Columns.OfType<DataColumn>().FirstOrDefault(c => c.ColumnName == columnName);
                if (column != null)
                    current.Columns.Remove(column);
            }

            var change = new Change
            {
                Id = classSchema.Id,
                SchemaName = classSchema.InternalName,
                ChangeType = ChangeType.Update,
                DisplayName = classSchema.DisplayName,
                DisplayString = @"Pickup Data (" + classSchema.DisplayName + @")"
            };

            var rowChanges = new List<FragmentChange>();

            // Only the current table's name decides between the CI and the non-CI comparison.
            var isCiTable = IsCiTable(current.TableName);

            // Rows in the Added state are recorded as creations with their display text. Because
            // the DisplayExpression column was removed above, GetDisplayExpression falls back to
            // DisplayString here.
            foreach (var newRow in current.Rows.Cast<DataRow>())
                if (newRow.RowState == DataRowState.Added)
                {
                    var displayExpression = GetDisplayExpression(newRow, DataRowVersion.Current);
                    if (isCiTable)
                    {
                        rowChanges.Add(new FragmentChange
                        {
                            ChangeType = ChangeType.Create,
                            Id = (Guid)newRow["Id"],
                            Owner = (Guid)newRow["Owner"],
                            Lcid = (int)newRow["LCID"],
                            SchemaName = classSchema.InternalName,
                            DisplayExpression = displayExpression
                        });
                    }
                    else
                    {
                        rowChanges.Add(new FragmentChange
                        {
                            ChangeType = ChangeType.Create,
                            Id = (Guid)newRow["Id"],
                            SchemaName = classSchema.InternalName,
                            DisplayExpression = displayExpression
                        });
                    }
                }

            // The full diff then runs over all rows of both tables and appends its updates,
            // creations and deletions to the same list.
            if (isCiTable)
            {
                rowChanges.AddRange(GetCiRowChanges(
                    current.Rows.OfType<DataRow>().ToArray(),
                    original.Rows.OfType<DataRow>().ToArray()));
            }
            else
            {
                rowChanges.AddRange(GetRowChanges(
                    current.Rows.OfType<DataRow>().ToArray(),
                    original.Rows.OfType<DataRow>().ToArray()));
            }

            // Nothing is sent to the repository when the tables show no differences.
            if (rowChanges.Any())
                UpdateRepository(change, rowChanges, new List<RelationChange>());
        }

        /// <summary>
        /// Prefers a non-null DisplayExpression, then a non-null DisplayString, otherwise null. A
        /// non-string cell also gives null through the as cast. Example: DisplayExpression null and
        /// DisplayString "Item A" returns "Item A".
        /// </summary>
        private static string GetDisplayExpression(DataRow row, DataRowVersion rowVersion)
        {
            var dispExpCol = row.Table.Columns.Contains(@"DisplayExpression") ? row.Table.Columns[@"DisplayExpression"] : null;
            var dispStrCol = row.Table.Columns.Contains(@"DisplayString") ? row.Table.Columns[@"DisplayString"] : null;
            var result = 
                ((dispExpCol != null && !row.IsNull(dispExpCol, rowVersion)) ? row[dispExpCol, rowVersion] :
                (dispStrCol != null && !row.IsNull(dispStrCol, rowVersion)) ? row[dispStrCol, rowVersion] : null) as string;
            return result;
        }

        public void UpdateRolePermissions(Guid roleObjectId, UserRolePermissionsDiff permissionsDiff) { }

        /// <summary>
        /// Uses the default culture-sensitive, case-sensitive EndsWith, so "Foo-CI" matches and
        /// "Foo-ci" does not.
        /// </summary>
        private static bool IsCiTable(string tableName)
        {
            return tableName.EndsWith(@"-CI");
        }

        /// <summary>
        /// Builds net relation changes from the rows of every relation table, cancelling a create
        /// against a delete of the same pair.
        /// </summary>
        private static IEnumerable<RelationChange> GetRelationChanges(DbRecord newObject)
        {
            var relationData = newObject.Adapter.ToRelationDataSet();
            var personalRelations = new List<RelationChange>();
            foreach (DataTable table in relationData.Tables)
            {
                var rows = table.Rows.Cast<DataRow>().ToArray();
                foreach (var row in rows)
                {
                    ChangeType? relationChangeType;
                    // Update-Status 1 means an added relation and 0 a removed one; rows with any
                    // other status are ignored.
                    if ((int)row[@"Update-Status"] == 1)
                        relationChangeType = ChangeType.Create;
                    else if ((int)row[@"Update-Status"] == 0)
                        relationChangeType = ChangeType.Delete;
                    else
                        relationChangeType = null;

                    if (relationChangeType.HasValue)
                    {
                        var relation = new RelationChange
                        {
                            Id = (Guid)row[@"ID"],
                            SchemaName = (string)table.ExtendedProperties["TableClassName"],
                            ChangeType = relationChangeType.Value,
                            InnerAttributeName = (string)table.ExtendedProperties["TableInnerAttributeName"],
                            OuterAttributeName = (string)table.ExtendedProperties["TableOuterAttributeName"],
                            InnerAttribute = (Guid)row[(string)table.ExtendedProperties["TableInnerAttributeName"]],
                            OuterAttribute = (Guid)row[(string)table.ExtendedProperties["TableOuterAttributeName"]]
                        };
                        // Pairs relations by class and attribute values only. Row id and change
                        // type are not compared, so a create and a delete of the same pair match
                        // each other.
                        Predicate<RelationChange> predicate = r =>
                            r.SchemaName == relation.SchemaName && 
                            r.InnerAttributeName == relation.InnerAttributeName &&
                            r.OuterAttributeName == relation.OuterAttributeName &&
                            r.InnerAttribute == relation.InnerAttribute &&
                            r.OuterAttribute == relation.OuterAttribute;

                        // Works as a toggle: an even count (0) adds the relation, and an odd count
                        // removes the existing one without adding. For example, Create A gives
                        // [A]; a later Delete of the same pair finds 1, removes it and leaves [];
                        // a third row adds again.
                        var addRelation = personalRelations.Count(r => predicate(r)) % 2 == 0;
                        personalRelations.RemoveAll(predicate);
                        if (addRelation)
                            personalRelations.Add(relation);
                    }
                }
            }

            return personalRelations;
        }

        /// <summary>
        /// Determines the changes of CI fragment rows, including the pseudo-fragment changes.
        /// </summary>
        /// <param name="newRows">The new row content.</param>
        /// <param name="oldRows">The original row content.</param>
        /// <returns>The change list.</returns>
        private static IEnumerable<FragmentChange> GetCiRowChanges(DataRow[] newRows, DataRow[] oldRows)
        {
            // Pseudo-fragment changes come first in the returned list; the loop below skips the
            // LCID 9 rows they cover.
            var changes = GetPseudoCiRowChanges(newRows, oldRows);
            // Keyed by owner and LCID. Two non-deleted old rows with the same pair make
            // ToDictionary throw.
            var oldRowMap = oldRows.Where(row =>
                row.RowState != DataRowState.Deleted &&
                (int) row[@"LCID"] != 9).ToDictionary(row => new CiRowKey((Guid)row[@"Owner"], (int)row[@"LCID"]), row => row);
            var foundOldIds = new HashSet<CiRowKey>();
            string[] nonPersonalColumns = null;
            // Deleted new rows are skipped, and the ID cell is not part of the key. Example: old
            // (O1,1031) and (O1,1033) against new (O1,1031 with a changed Name) and (O2,1031)
            // gives Update ["Name"], Create (O2,1031) and Delete (O1,1033).
            foreach (var newRow in newRows.Where(row => row.RowState != DataRowState.Deleted &&
                                                        (int) row[@"LCID"] != 9))
            {
                var newId = (Guid)newRow[@"ID"];
                var newOwner = (Guid)newRow[@"Owner"];

                var newLcid = (int)newRow[@"LCID"];
                var newTableName = newRow.Table.TableName;
                var key = new CiRowKey(newOwner, newLcid);

                // Matched keys are remembered, so the old rows left over afterwards can be
                // reported as deleted.
                if (oldRowMap.TryGetValue(key, out DataRow oldRow))
                {
                    foundOldIds.Add(key);

                    // The column list is taken once from the first matched row's table; every row
                    // passed in by the callers comes from one table. ID is still compared, so a
                    // different row id under the same owner and LCID counts as a changed column.
                    if (nonPersonalColumns == null)
                        nonPersonalColumns = newRow.Table.Columns.Cast<DataColumn>()
                            .Select(x => x.ColumnName)
                            .Where(w => w != @"Entity-DisplayName")
                            .ToArray();

                    var changedColumns = nonPersonalColumns.Where(columnName =>
                    {
                        // Expression-ObjectID is never reported as changed.
                        if (columnName == @"Expression-ObjectID")
                            return false;
                        var newValueAsString = newRow[columnName].ToString();
                        // A column that exists only in the new table counts as changed only when
                        // its new value is non-empty. DBNull converts to "", so null to null
                        // compares equal.
                        if (!oldRow.Table.Columns.Contains(columnName))
                            return !string.IsNullOrEmpty(newValueAsString);
                        return newValueAsString != oldRow[columnName].ToString();
                    }).ToArray();
                    if (changedColumns.Length == 0)
                        continue;
                    // An update takes its display text from the old row; a creation takes it from
                    // the new row.
                    changes.Add(new FragmentChange(changedColumns)
                    {
                        SchemaName = newTableName,
                        Id = newId,
                        Owner = newOwner,
                        Lcid = newLcid,
                        ChangeType = ChangeType.Update,
                        DisplayExpression = GetDisplayExpression(oldRow, DataRowVersion.Current)
                    });
                }
                else
                {
                    changes.Add(new FragmentChange
                    {
                        SchemaName = newTableName,
                        Owner = newOwner,
                        Lcid = newLcid,
                        Id = newId,
                        ChangeType = ChangeType.Create,
                        DisplayExpression = GetDisplayExpression(newRow, DataRowVersion.Current)
                    });
                }
            }
            // Old rows whose owner and LCID never matched become deletions. Their display text is
            // read from the Original row version.
            changes.AddRange(oldRowMap.Where(oldPair => !foundOldIds.Contains(oldPair.Key)).Select(oldPair => new FragmentChange()
            {
                SchemaName = oldPair.Value.Table.TableName,
                Id = (Guid)oldPair.Value[@"ID"],
                Owner = oldPair.Key.Owner,
                Lcid = oldPair.Key.Lcid,
                ChangeType = ChangeType.Delete,
                DisplayExpression = GetDisplayExpression(oldPair.Value, DataRowVersion.Original)
            }));

            return changes;
        }

        /// <summary>
        /// Determines the update changes of the pseudo-fragment rows (LCID 9) of a CI table. Each change is
        /// recorded for the row's owner under the table name without its @"-CI" suffix.
        /// </summary>
        /// <param name="newRows">The new row content.</param>
        /// <param name="oldTable">The original row content.</param>
        /// <returns>The change list.</returns>
        /// <seealso cref="GetCiRowChanges"/>
        private static List<FragmentChange> GetPseudoCiRowChanges(IEnumerable<DataRow> newRows,
            IEnumerable<DataRow> oldTable)
        {
            // Only LCID 9 rows are considered here, keyed by row ID. A duplicate ID among the old
            // rows makes ToDictionary throw.
            var oldRowMap = oldTable.Where(row =>
                row.RowState != DataRowState.Deleted &&
                (int)row[@"LCID"] == 9).ToDictionary(row => (Guid)row[@"ID"], row => row);
            var changes = new List<FragmentChange>();
            string[] nonPersonalColumns = null;
            // Only LCID 9 rows that exist on both sides produce changes; pseudo rows that were
            // added or removed are not reported.
            foreach (var newRow in
                newRows.Where(row => row.RowState != DataRowState.Deleted && (int)row[@"LCID"] == 9))
            {
                var newId = (Guid)newRow[@"ID"];
                var newOwner = (Guid)newRow[@"Owner"];

                var newTableName = newRow.Table.TableName;
                // Example: table "Foo-CI" is recorded under schema "Foo", so the change lands on
                // the non-CI class.
                if (newTableName.EndsWith(@"-CI"))
                    newTableName = newTableName.Substring(0, newTableName.Length - @"-CI".Length);

                if (!oldRowMap.TryGetValue(newId, out DataRow oldRow))
                    continue;
                // Besides the display name and expression id, the key and bookkeeping columns are
                // left out, so only content columns can count as changed.
                if (nonPersonalColumns == null)
                    nonPersonalColumns = newRow.Table.Columns.Cast<DataColumn>()
                        .Select(x => x.ColumnName)
                        .Where(w =>
                            w != @"Entity-DisplayName" && w != @"LCID" && w != @"Owner" && w != @"ID" && w != @"TimeStamp" &&
                            w != @"Expression-ObjectID")
                        .ToArray();

                var changedColumnNames = nonPersonalColumns
                    .Where(columnName =>
                    {
                        var newValueAsString = newRow[columnName].ToString();
                        if (!oldRow.Table.Columns.Contains(columnName))
                            return !string.IsNullOrEmpty(newValueAsString);
                        return newValueAsString != oldRow[columnName].ToString();
                    }).ToArray();

                if (changedColumnNames.Length == 0)
                    continue;

                // The change Id is the row's owner, not the row ID, and Owner and Lcid stay null.
                changes.Add(new FragmentChange(changedColumnNames)
                {
                    SchemaName = newTableName,
                    Id = newOwner,
                    ChangeType = ChangeType.Update,
                    DisplayExpression = GetDisplayExpression(newRow, DataRowVersion.Current)
                });
            }

            return changes;
        }

        /// <summary>
        /// A value key for CI rows, so the dictionary and set in GetCiRowChanges compare rows by
        /// owner and LCID rather than by reference.
        /// </summary>
        private sealed class CiRowKey
        {
            public CiRowKey(Guid owner, int lcid)
            {
                Owner = owner;
                Lcid = lcid;
            }
            public Guid Owner { get; }
            public int Lcid { get; }

            public override bool Equals(object obj)
            {
                return obj is CiRowKey o && Owner.Equals(o.Owner) && Lcid == o.Lcid;
            }

            public override int GetHashCode()
            {
                // Mixes Owner and then Lcid into one hash with fixed multipliers; rows that are
                // Equals always get the same hash.
                var hashCode = -134947434;
                hashCode = hashCode * -1521134295 + EqualityComparer<Guid>.Default.GetHashCode(Owner);
                hashCode = hashCode * -1521134295 + Lcid.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// Tests differentiate non-CI fragments. Fragments new to Configuration Project or updated fragments are
        /// handled as required.
        /// </summary>
        /// <param name="newRows">The new values.</param>
        /// <param name="oldTable">The original values.</param>
        /// <returns>The change items.</returns>
        private static IEnumerable<FragmentChange> GetRowChanges(IEnumerable<DataRow> newRows,
            IEnumerable<DataRow> oldTable)
        {
            // Old rows are keyed by ID without filtering by row state, and a duplicate ID makes
            // ToDictionary throw.
            var oldRowMap = oldTable.ToDictionary(row => (Guid)row[@"ID"], row => row);
            var foundOldIds = new List<Guid>();

            var changes = new List<FragmentChange>();
            string[] nonPersonalColumns = null;
            foreach (
                var newRow in newRows.Where(row => row.RowState != DataRowState.Deleted)
                )
            {
                var newId = (Guid)newRow[@"ID"];

                // New rows pair with old rows by ID only; the column comparison below works as in
                // GetCiRowChanges.
                if (oldRowMap.TryGetValue(newId, out DataRow oldRow))
                {
                    foundOldIds.Add(newId);

                    // Like the CI path, this takes the column list once from the first matched new
                    // row's table and leaves out only Entity-DisplayName.
                    if (nonPersonalColumns == null)
                        nonPersonalColumns = newRow.Table.Columns.Cast<DataColumn>()
                            .Select(x => x.ColumnName)
                            .Where(w => w != @"Entity-DisplayName")
                            .ToArray();
                    var changedColumns = nonPersonalColumns.Where(columnName =>
                    {
                        if (columnName == @"Expression-ObjectID")
                            return false;
                        var newValueAsString = newRow[columnName].ToString();
                        if (!oldRow.Table.Columns.Contains(columnName))
                            return !string.IsNullOrEmpty(newValueAsString);
                        return newValueAsString != oldRow[columnName].ToString();
                    }).ToArray();
                    if (changedColumns.Length == 0)
                        continue;
                    changes.Add(new FragmentChange(changedColumns)
                    {
                        SchemaName = newRow.Table.TableName,
                        Id = newId,
                        ChangeType = ChangeType.Update,
                        DisplayExpression = GetDisplayExpression(oldRow, DataRowVersion.Current)
                    });
                }
                else if (changes.All(frg => frg.Id != newId))
                {
                    // A row with no old counterpart becomes a creation, unless this list already
                    // holds a change with the same ID.
                    changes.Add(new FragmentChange()
                    {
                        SchemaName = newRow.Table.TableName,
                        Id = newId,
                        ChangeType = ChangeType.Create,
                        DisplayExpression = GetDisplayExpression(newRow, DataRowVersion.Current)
                    });
                }
            }

            // data records deleted from the newer table are contained in the older table
            changes.AddRange(oldRowMap.Where(oldPair => !foundOldIds.Contains(oldPair.Key)).Select(oldPair => new FragmentChange()
            {
                SchemaName = oldPair.Value.Table.TableName,
                Id = oldPair.Key,
                ChangeType = ChangeType.Delete,
                DisplayExpression = GetDisplayExpression(oldPair.Value, DataRowVersion.Original)
            }));

            // Entries come in new-row order, with the deletions appended at the end.
            return changes;
        }
    }
}
