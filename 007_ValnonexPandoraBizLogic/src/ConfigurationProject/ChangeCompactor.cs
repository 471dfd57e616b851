/*
 * Reduces a list of configuration project changes in place, removing or merging entries whose
 * effect is already covered by other entries. CompactChanges first works on each package version
 * group separately. In each group it cancels insert, update and delete sequences by identifier,
 * both for whole changes and for individual sub-change details, and then moves the sub-changes of
 * repeated updates into the first one. It then makes passes across all versions. These keep
 * deletions, keep only the latest workflow update, union the object ids of inserts, and drop empty
 * updates and duplicates. Every helper edits the caller's list directly, so each pass sees what
 * earlier passes left.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Valnonex.Pandora.BizLogic.ConfigurationProject.DataChanges;
using Valnonex.Pandora.BizLogic.ConfigurationProject.Layout;
using Valnonex.Pandora.BizLogic.ConfigurationProject.Layout.Exporter;
using Valnonex.Pandora.BizLogic.ConfigurationProject.Schema;
using Valnonex.Pandora.Contracts.ConfigurationProject;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject
{
    public class ChangeCompactor
    {
        /// <summary>
        /// One unit of work for the date-ordered cancelling algorithm. The conditional remover is
        /// called when an entry is redundant but may be kept in keep-deletion mode. The forced
        /// remover is called when an entry must go in every mode.
        /// </summary>
        private class WorkElement<T>
        {
            public readonly DateTime Date;
            public readonly Action<T> ConditionalRemover;
            public readonly T ChangeDetail;
            public readonly Action<T> ForcedRemover;

            public WorkElement(DateTime date, Action<T> conditionalRemover, T changeDetail, Action<T> forcedRemover = null)
            {
                Date = date;
                ConditionalRemover = conditionalRemover;
                // With no forced remover given, both removal paths do the same thing. Sub-change
                // details rely on this.
                ForcedRemover = forcedRemover ?? conditionalRemover;
                ChangeDetail = changeDetail;
            }
        }

        public void CompactChanges(IList<IConfigurationProjectChange> unorderedChanges)
        {
            // Missing major or minor versions default to 0, so a change with no version shares a
            // group with version 0.0.
            var changesByTarget = unorderedChanges.GroupBy(c => new Version(c.MajorPackageVersion.GetValueOrDefault(),c.MinorPackageVersion.GetValueOrDefault()));
            foreach (var targetGroup in changesByTarget)
            {
                // This filter is deferred and runs again on each pass, so changes removed by an
                // earlier pass are skipped by the later ones.
                var changes = targetGroup.Where(c => unorderedChanges.Contains(c));
                RemoveObsoleteChanges<ConfigurationProjectGlobalLocalizationChange>(changes, unorderedChanges);
                RemoveObsoleteChanges<ConfigurationProjectObjectChange>(changes, unorderedChanges);

                RemoveObsoleteChanges<ConfigurationProjectCiChange>(changes, unorderedChanges);
                RemoveObsoleteChanges<ConfigurationProjectDdChange>(changes, unorderedChanges);
                RemoveObsoleteChanges<ConfigurationProjectObjectChange>(changes, unorderedChanges);
                // The detail passes compare sub-changes of a single artifact type across all
                // update changes of the group. Each detail takes its parent change's Date for
                // ordering.
                RemoveObsoleteChangeDetails<ConfigurationProjectDdChange>(changes, ConfigurationProjectChangeAffectedArtifactType.Function);
                RemoveObsoleteChangeDetails<ConfigurationProjectDdChange>(changes, ConfigurationProjectChangeAffectedArtifactType.StoredFunction);
                RemoveObsoleteChangeDetails<ConfigurationProjectDdChange>(changes, ConfigurationProjectChangeAffectedArtifactType.StoredProcedure);
                RemoveObsoleteChangeDetails<ConfigurationProjectCiChange>(changes, ConfigurationProjectChangeAffectedArtifactType.Procedure);
                RemoveObsoleteChangeDetails<ConfigurationProjectObjectChange>(changes, ConfigurationProjectChangeAffectedArtifactType.Function);
                RemoveObsoleteChangeDetails<ConfigurationProjectObjectChange>(changes, ConfigurationProjectChangeAffectedArtifactType.StoredFunction);
                RemoveObsoleteChangeDetails<ConfigurationProjectObjectChange>(changes, ConfigurationProjectChangeAffectedArtifactType.StoredProcedure);
                RemoveObsoleteChanges<ConfigurationProjectLayoutChange>(changes, unorderedChanges);
                RemoveObsoleteChangeDetails<ConfigurationProjectLayoutChange>(changes, ConfigurationProjectChangeAffectedArtifactType.LayoutHtml);
                RemoveObsoleteChangeDetails<ConfigurationProjectLayoutChange>(changes, ConfigurationProjectChangeAffectedArtifactType.LayoutJavascript);
                RemoveObsoleteChangeDetails<ConfigurationProjectLayoutChange>(changes, ConfigurationProjectChangeAffectedArtifactType.LayoutStylesheet);

                // Runs after the obsolete-change passes, so only surviving updates have their
                // sub-changes moved into the first update per identifier. The emptied updates are
                // dropped later by RemoveEmptyUpdates.
                CompactSubChanges<ConfigurationProjectDdChange>(changes);
                CompactSubChanges<ConfigurationProjectCiChange>(changes);
                CompactSubChanges<ConfigurationProjectLayoutChange>(changes);
                CompactAndMergeSubChanges<ConfigurationProjectObjectChange>(changes);
            }

            // These passes span all versions and use keep-deletion mode. A Delete removes earlier
            // inserts and updates of its identifier but stays in the list itself, and redundant
            // inserts or updates are not dropped.
            RemoveObsoleteChangesKeepDeletion<ConfigurationProjectCiChange>(unorderedChanges, unorderedChanges);
            RemoveObsoleteChangesKeepDeletion<ConfigurationProjectDdChange>(unorderedChanges, unorderedChanges);
            RemoveObsoleteChangesKeepDeletion<ConfigurationProjectObjectChange>(unorderedChanges, unorderedChanges);
            KeepOnlyLatestChange<ConfigurationProjectWorkflowChange>(unorderedChanges);
            // Passing the same list twice is fine, because GroupBy buffers its source before any
            // removal happens.
            CompactCreateChanges<ConfigurationProjectObjectChange>(unorderedChanges, unorderedChanges);
            RemoveEmptyUpdates(unorderedChanges);
            RemoveDoubleEntries(unorderedChanges);
        }

        /// <summary>
        /// Keeps only the Update of type T with the highest SchemaScriptBuild for each Identifier
        /// and removes all others of that identifier. Inserts and deletes are left untouched.
        /// </summary>
        private void KeepOnlyLatestChange<T>(IList<IConfigurationProjectChange> unorderedChanges)
             where T : ConfigurationProjectChangeBase
        {
            var sortedUpdateChanges = new List<T>();
            // Each identifier's group is sorted and appended as one block, so equal identifiers
            // sit next to each other and only the last entry of each block survives. For example,
            // builds 3, 1, 2 of identifier A become 1, 2, 3, and the entries with builds 1 and 2
            // are removed.
            foreach (var updateChange in unorderedChanges.Where(c => c is T).Cast<T>().Where(c => c.Operation == ConfigurationProjectChangeOperation.Update).GroupBy(c => c.Identifier))
            {
                sortedUpdateChanges.AddRange(updateChange.OrderBy(c => c.SchemaScriptBuild));
            }

            T currentChange = null;
            foreach (var sortedUpdateChange in sortedUpdateChanges)
            {
                if (currentChange != null)
                {
                    if (currentChange.Identifier == sortedUpdateChange.Identifier)
                    {
                        unorderedChanges.Remove(currentChange);
                    }
                }
                currentChange = sortedUpdateChange;
            }
        }
        /// <summary>
        /// For each Identifier, moves every sub-change of the later Update changes of type T into
        /// the first one, in list order, using AddSubChange.
        /// </summary>
        private void CompactSubChanges<T>(IEnumerable<IConfigurationProjectChange> updateChanges)
            where T : ConfigurationProjectChangeBase
        {
            foreach (var groupedUpdateChanges in updateChanges.Where(c => c is T).Cast<T>().Where(c => c.Operation == ConfigurationProjectChangeOperation.Update).GroupBy(c => c.Identifier))
            {
                ConfigurationProjectChangeBase firstUpdateChange = null;
                foreach (var updateChange in groupedUpdateChanges)
                {
                    if(firstUpdateChange == null)
                    {
                        firstUpdateChange = updateChange;
                        continue;
                    }

                    // The sub-changes are copied first because RemoveSubChange changes the
                    // collection being walked.
                    var subChanges = updateChange.SubChange.ToList();
                    foreach (var subChange in subChanges)
                    {
                        firstUpdateChange.AddSubChange(subChange);
                        updateChange.RemoveSubChange(subChange);
                    }
                }

            }
        }

        /// <summary>
        /// Merges Insert changes of type T that share schema name, AlwaysFullImport and package
        /// version into the first one. The first change gets the union of the comma-separated
        /// ObjectIds, and later changes are removed from compactedChanges.
        /// </summary>
        private void CompactCreateChanges<T>(IEnumerable<IConfigurationProjectChange> changes, ICollection<IConfigurationProjectChange> compactedChanges)
            where T : ConfigurationProjectChangeBase
        {
            foreach (var group in changes.Where(c => c is T).Cast<T>().Where(c => c.Operation == ConfigurationProjectChangeOperation.Insert)
                .GroupBy(c => (SchemaName: c.SchemaName, c.AlwaysFullImport, c.MajorPackageVersion, c.MinorPackageVersion)))
            {
                ConfigurationProjectChangeBase firstItem = null;
                HashSet<string> ids = null;
                foreach (var change in group)
                {
                    if (firstItem == null)
                    {
                        firstItem = change;
                        // A first item with null ObjectIds starts from an empty set, so ids from
                        // later inserts still get collected into it.
                        ids = change.ObjectIds?.Split(',').ToHashSet() ?? new HashSet<string>();
                    }
                    else
                    {
                        if (change.ObjectIds != null)
                        {
                            bool changed = false;
                            foreach (var id in change.ObjectIds.Split(','))
                            {
                                if (!ids.Contains(id))
                                {
                                    ids.Add(id);
                                    changed = true;
                                }
                            }

                            // The string is rebuilt only if a new id was added, and it is joined
                            // in the set's enumeration order. For example, "1,2" followed by "2,3"
                            // gives a set of 1, 2 and 3, and the second insert is removed.
                            if (changed)
                                firstItem.ObjectIds = string.Join(",", ids);
                            // A later insert with null ObjectIds is never removed, because it has
                            // no ids to fold into the first one.
                            compactedChanges.Remove(change);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works like CompactSubChanges, but the grouping key adds ObjectId and ObjectIds, and
        /// sub-changes are combined with MergeSubChange instead of being appended.
        /// </summary>
        private void CompactAndMergeSubChanges<T>(IEnumerable<IConfigurationProjectChange> updateChanges)
             where T : ConfigurationProjectChangeBase
        {
            foreach (var groupedUpdateChanges in updateChanges.Where(c => c is T).Cast<T>().Where(c => c.Operation == ConfigurationProjectChangeOperation.Update).GroupBy(c => (c.Identifier, c.ObjectId, c.ObjectIds)))
            {
                ConfigurationProjectChangeBase firstUpdateChange = null;
                foreach (var updateChange in groupedUpdateChanges)
                {
                    if (firstUpdateChange == null)
                    {
                        firstUpdateChange = updateChange;
                        continue;
                    }

                    var subChanges = updateChange.SubChange.ToList();
                    foreach (var subChange in subChanges)
                    {
                        firstUpdateChange.MergeSubChange(subChange);
                        updateChange.RemoveSubChange(subChange);
                    }
                }
            }
        }

        /// <summary>
        /// Removes every change that repeats an earlier one. A repeat has the same ObjectIds or
        /// ObjectId (not null), schema name, artifact type, descriptor, operation and
        /// AlwaysFullImport, and a strictly later Date. The earliest entry survives, and entries
        /// with equal dates are both kept.
        /// </summary>
        private void RemoveDoubleEntries(ICollection<IConfigurationProjectChange> changes)
        {
            List<IConfigurationProjectChange> entriesToRemove = new List<IConfigurationProjectChange>();
            foreach (var change in changes.OrderBy(c => c.Date))
            {
                // A duplicate whose major or minor version is unset matches any version of the
                // earlier change.
                entriesToRemove.AddRange(changes.Where(c => c != change && ((c.ObjectIds == change.ObjectIds && c.ObjectIds != null)
                    || (c.ObjectId == change.ObjectId && c.ObjectId != null)) && c.SchemaName == change.SchemaName
                    && c.ArtifactType == change.ArtifactType && c.Descriptor == change.Descriptor &&
                    c.Operation == change.Operation && c.AlwaysFullImport == change.AlwaysFullImport
                    && (!c.MajorPackageVersion.HasValue || c.MajorPackageVersion == change.MajorPackageVersion)
                    && (!c.MinorPackageVersion.HasValue || c.MinorPackageVersion == change.MinorPackageVersion)
                    && c.Date > change.Date));
            }

            // Removal waits until the scan is over so the collection is not changed while it is
            // being enumerated. An entry collected twice is just not found on its second Remove.
            entriesToRemove.ForEach(d => changes.Remove(d));
        }

        /// <summary>
        /// Drops Update changes that carry no sub-changes and are not full exports. Translations
        /// and Culture updates are kept even when empty.
        /// </summary>
        private void RemoveEmptyUpdates(ICollection<IConfigurationProjectChange> changes)
        {
            // Iterating over a copy allows removal from the original collection inside the loop.
            foreach (var change in new List<IConfigurationProjectChange>(changes).Where(c => c is ConfigurationProjectChangeBase).Cast<ConfigurationProjectChangeBase>()
                                .Where(c => c.Operation == ConfigurationProjectChangeOperation.Update && !c.FullExport && !c.SubChange.Any() &&
                                    (c.ArtifactType != ConfigurationProjectChangeArtifactType.Translations) && 
                                    (c.ArtifactType != ConfigurationProjectChangeArtifactType.Culture)))
            {
                changes.Remove(change);
            }
        }

        private void RemoveObsoleteChangeDetails<T>(IEnumerable<IConfigurationProjectChange> changes, ConfigurationProjectChangeAffectedArtifactType artifactType)
            where T : ConfigurationProjectChangeBase
        {
            var changeDetailsToRemove = new List<WorkElement<ConfigurationProjectChangeDetails>>();

            foreach (var change in changes.Where(c => c is T).Cast<T>().Where(c => c.Operation == ConfigurationProjectChangeOperation.Update))
            {
                foreach (var detail in change.SubChange.Where(c => c.AffectedArtifactType == artifactType))
                {
                    // The remover detaches the detail from its own parent change, so a cancelled
                    // detail leaves the parent in the list, and the parent may end up empty.
                    changeDetailsToRemove.Add(new WorkElement<ConfigurationProjectChangeDetails>(change.Date, (t) => change.RemoveSubChange(t), detail));
                }
            }

            RemoveObsoleteChanges(changeDetailsToRemove);
        }

        /// <summary>
        /// Normal mode, in which both remover paths remove the change from removalChanges.
        /// </summary>
        private void RemoveObsoleteChanges<T>(IEnumerable<IConfigurationProjectChange> changes, ICollection<IConfigurationProjectChange> removalChanges)
            where T : ConfigurationProjectChangeBase
        {
            RemoveObsoleteChanges(changes.Where(c => c is T).Select(c => new WorkElement<T>(c.Date, r => removalChanges.Remove(r), c as T, r => removalChanges.Remove(r))));
        }

        private void RemoveObsoleteChangesKeepDeletion<T>(IEnumerable<IConfigurationProjectChange> changes, ICollection<IConfigurationProjectChange> removalChanges)
            where T : ConfigurationProjectChangeBase
        {
            // The conditional remover does nothing here, so only the forced removals in the shared
            // algorithm take effect.
            RemoveObsoleteChanges(changes.Where(c => c is T).Select(c => new WorkElement<T>(c.Date, r => { }, c as T, r => removalChanges.Remove(r))));
        }

        /// <summary>
        /// Walks the work list ordered by Date, a stable sort that keeps input order for equal
        /// dates, and tracks per Identifier the insert seen and the updates seen. This lets later
        /// operations cancel earlier ones.
        /// </summary>
        private static void RemoveObsoleteChanges<T>(IEnumerable<WorkElement<T>> workList)
            where T : ConfigurationProjectChangeBase
        {
            // Despite its name, this dictionary holds the first pending Insert for each
            // identifier, with its forced remover.
            var deletedItems = new Dictionary<string, (Action<T> ForcedRemover, T ChangeDetail)>();
            var insertUpdatedItems = new Dictionary<string, List<(Action<T> ForcedRemover, T ChangeDetail)>>();

            foreach (var group in workList.OrderBy(c => c.Date))
            {
                var id = group.ChangeDetail.Identifier;

                switch (group.ChangeDetail.Operation)
                {
                    case ConfigurationProjectChangeOperation.Insert:
                        // Remove repeated inserts of the same item
                        if (deletedItems.ContainsKey(id) && group.ChangeDetail.CanBeCompacted)
                        {
                            group.ConditionalRemover(group.ChangeDetail);
                        }

                        // Only the first insert is tracked, so a later Delete removes that one.
                        if (!deletedItems.ContainsKey(id))
                            deletedItems.Add(id, (group.ForcedRemover, group.ChangeDetail));
                        break;
                    case ConfigurationProjectChangeOperation.Update:
                        // Remove change if an insert of the item exists at the same time
                        if (deletedItems.ContainsKey(id) && group.ChangeDetail.CanBeCompacted)
                        {
                            group.ConditionalRemover(group.ChangeDetail);
                            break;
                        }

                        // The first Update without a pending insert is always kept and tracked,
                        // even with no sub-changes.
                        if (!insertUpdatedItems.ContainsKey(id))
                        {
                            insertUpdatedItems.Add(id,
                                new List<(Action<T> ForcedRemover, T ChangeDetail)> {(group.ForcedRemover, group.ChangeDetail)});
                            break;
                        }

                        // Remove update without sub changes if it's not the first occurrence.
                        if (insertUpdatedItems.ContainsKey(id) && !group.ChangeDetail.SubChange.Any())
                        {
                            group.ConditionalRemover(group.ChangeDetail);
                            break;
                        }

                        insertUpdatedItems[id].Add((group.ForcedRemover, group.ChangeDetail));
                        break;
                    case ConfigurationProjectChangeOperation.Delete:
                        // Example: Insert A, then Update A, then Delete A in normal mode. The
                        // update is dropped because the insert is pending, then the delete removes
                        // both the insert and itself, leaving nothing for A.
                        if (deletedItems.ContainsKey(id))
                        {
                            // Insert and delete cancel each other out
                            deletedItems[id].Item1(deletedItems[id].Item2);
                            group.ConditionalRemover(group.ChangeDetail);
                            // Untracking the insert lets a later Insert of the same identifier be
                            // tracked again.
                            deletedItems.Remove(id);
                            break;
                        }

                        if (!insertUpdatedItems.ContainsKey(id))
                            break;

                        // Remove all preceding updates
                        insertUpdatedItems[id].ForEach(c => c.Item1(c.Item2));
                        insertUpdatedItems.Remove(id);

                        break;
                }
            }
        }
    }
}
