/*
 * Validates and normalizes a data query record before it is saved, then evicts the query's cached
 * copy after the save. In OnSaving, new columns take their system flag from development mode, and
 * the cache interval is carried over from the old record when caching is off. It also stamps a
 * fresh Tag and settles the default flag against other queries for the same schema class. When old
 * columns have been removed or renamed, stored filters that reference them are rewritten or
 * deleted, and the filter cache is cleared. OnSaved then removes the query from the data query
 * service cache, passing the Tag set during OnSaving.
 */
namespace Valnonex.Pandora.BizLogic.Behaviors
{
    using Valnonex.Persistence.Contracts;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    using Hosting.Contracts;
    using Pandora.Contracts;
    using Pandora.Contracts.DataQuery;
    using Pandora.Contracts.DataQuery.Filter;
    using Common.Json;
    using Pandora.Persistence.Contracts;

    public class DataQueryEntityBehavior : CommonSolutionBuilderBehavior<DataQueryRecord>
    {
        public DataQueryEntityBehavior(IDependencyResolver resolver) : base(resolver)
        {
        }

        public override void OnSaving(DataQueryRecord dbRecord, BehaviorActionContext context)
        {
            // Validation is handed to IDataQueryService before any field is changed or any other
            // row is updated.
            this.ValidateColumns(dbRecord);

            // Single quotes are doubled because the name is embedded in the quoted where clauses
            // below.
            var className = dbRecord.DataQueryBase.SchemaClassName?.Replace("'", "''");
            var dbProvider = DependencyResolver.Get<IDbProvider>();
            var userProfile = DependencyResolver.Get<IPandoraUserProfile>();
            var isSystem = userProfile.IsDevelopmentMode;
            var oldQuery = context.OldValue as DataQueryRecord;
            // Only non-deleted columns form the current set, which is used both for the system
            // flag and for the rename or removal comparison.
            var columns = dbRecord.Columns.Where(c => !c.IsDeleted).ToArray();
            // A column counts as new when there is no old record or no old column shares its Id,
            // so only those columns get IsSystem and existing columns keep their flag.
            columns.Where(c => oldQuery == null || oldQuery.Columns.All(oc => oc.Id != c.Id)).ToList().ForEach(c =>
            {
                c.IsSystem = isSystem;
            });
            // With caching turned off, the stored interval is copied from the old record, so the
            // incoming value does not overwrite it.
            if (!dbRecord.DataQueryBase.AllowCache && oldQuery?.DataQueryBase != null)
                dbRecord.DataQueryBase.CacheInterval = oldQuery.DataQueryBase.CacheInterval;
            // A new Tag is stamped on every save, and OnSaved passes it to the cache removal.
            dbRecord.DataQueryBase.Tag = Guid.NewGuid();
            // A non-default query becomes default only when no other query with the same
            // SchemaClassName is default, so the first query for a class becomes default on its
            // own.
            if (!dbRecord.DataQueryBase.IsDefault)
            {
                dbRecord.DataQueryBase.IsDefault = dbProvider.GetUnsecureData("PDRDataQueryClassBase", "1 as IsDefault", $"IsDefault > 0 AND [Expression-ObjectId] <> '{dbRecord.Id}' AND [SchemaClassName] = '{className}' ").Rows.Count == 0;
            }
            else
            {
                // Marking this query default clears IsDefault on every other query of the same
                // class.
                var upWhere = $"[Expression-ObjectId] <> '{dbRecord.Id}' and [SchemaClassName] = '{className}' and IsDefault = 1";
                dbProvider.Update("PDRDataQueryClassBase", "IsDefault", "0 as IsDefault", upWhere);
            }
            if (oldQuery != null)
            {
                // The comparer matches on Name only, so Except yields old columns whose name no
                // longer appears, whether removed or renamed. NewName is the current name of the
                // column with the same Id, or null if it is gone. For example, old Id X "Amount"
                // now named "Total" gives {Name "Amount", NewName "Total"}.
                var deletedColumns = oldQuery.Columns.Except(columns, new DataQueryColumnEqualityComparer()).Select(s => new { s.Name, NewName = columns.FirstOrDefault(c => c.Id.Equals(s.Id))?.Name }).ToArray();
                if (deletedColumns.Length > 0)
                {
                    // For each old name, builds a LIKE pattern matching the JSON fragment
                    // "Property":"name", and joins them with OR to fetch only this query's filters
                    // that mention those names.
                    var filter = string.Join(" OR ", deletedColumns.Select(col => "QueryFilter like '%\"Property\":\"" + col.Name?.Replace("'", "''") + "\",%'"));
                    var changedFilters = dbProvider.GetUnsecureData("PDRDataQueryClassFilter", "Id,QueryFilter", $"T(PDRDataQueryFilterClassBase).DataQuery='{dbRecord.DataQueryBase.Id}' AND ({filter})", r => new
                    {
                        Id = (Guid)r["Id"],
                        QueryFilter = r["QueryFilter"].ToString()
                    });
                    bool flag = false;
                    foreach (var changedFilter in changedFilters)
                    {
                        // Each filter's JSON is parsed into a group tree, and conditions are
                        // collected from every nesting level so renames reach nested groups too.
                        var qGroup = changedFilter.QueryFilter.FromJson<QueryFilterGroup>();
                        var conditionsForRename = CollectFromGroup(qGroup, g => g.Conditions).ToArray();
                        foreach (var con in conditionsForRename)
                        {
                            var renameInfo = deletedColumns.FirstOrDefault(c => c.Name == con.Property);
                            if (!string.IsNullOrEmpty(renameInfo?.NewName))
                            {
                                con.Property = renameInfo.NewName;
                            }
                        }
                        // Names with no new name are removed from the tree. A remaining count of
                        // zero deletes the filter row; otherwise the JSON is written back with its
                        // quotes doubled.
                        var deleteFields = deletedColumns.Where(c => string.IsNullOrEmpty(c.NewName)).Select(s => s.Name).ToArray();
                        var countConditions = RemoveFieldFromGroup(qGroup, deleteFields);
                        if (countConditions == 0)
                        {
                            dbProvider.Delete("PDRDataQueryClassFilter", $"ID = '{changedFilter.Id}'");
                        }
                        else
                        {
                            var updateValue = $"'{qGroup.ToJson()?.Replace("'", "''")}' as QueryFilter";
                            dbProvider.Update("PDRDataQueryClassFilter", "QueryFilter", updateValue, $"ID = '{changedFilter.Id}'");
                        }
                        // The flag is set for every matched filter, whether updated or deleted, so
                        // the filter cache is cleared once after the loop.
                        flag = true;
                    }
                    if (flag)
                    {
                        var filterService = DependencyResolver.Get<IDataQueryFilterService>();
                        filterService.ClearFiltersCache();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the selected items of this group followed by those of each subgroup, depth-first
        /// and recursive; Groups must be non-null at every level.
        /// </summary>
        private static IEnumerable<T> CollectFromGroup<T>(QueryFilterGroup filter, Func<QueryFilterGroup, IEnumerable<T>> select)
        {
            return select(filter).Concat(filter.Groups.SelectMany(g => CollectFromGroup(g, select)));
        }

        /// <summary>
        /// Filters out conditions on the deleted names at this level, recurses into subgroups, and
        /// returns the total number of conditions left in the whole tree.
        /// </summary>
        private static int RemoveFieldFromGroup(QueryFilterGroup filter, string[] deletedColumns)
        {
            filter.Conditions = filter.Conditions.Where(w => deletedColumns.All(a => a != w.Property)).ToArray();
            int result = filter.Conditions.Length;
            foreach (var group in filter.Groups)
            {
                result += RemoveFieldFromGroup(@group, deletedColumns);
            }
            // A subgroup is kept unless both its Conditions and Groups have length zero; a null
            // array does not count as length zero here.
            filter.Groups = filter.Groups.Where(w => w.Conditions?.Length != 0 || w.Groups?.Length != 0).ToArray();
            return result;
        }

        public override void OnSaved(DataQueryRecord dbRecord, BehaviorActionContext context)
        {
            var service = DependencyResolver.Get<IDataQueryService>();
            // Cache removal uses the values just saved, including the Tag stamped in OnSaving.
            service.RemoveDataQueryFromCache(new DataQueryInfo
            {
                Id = dbRecord.Id,
                SchemaClassName = dbRecord.DataQueryBase.SchemaClassName,
                Name = dbRecord.DataQueryBase.Name,
                IsDefault = dbRecord.DataQueryBase.IsDefault,
                Tag = dbRecord.DataQueryBase.Tag
            });
            base.OnSaved(dbRecord, context);
        }

        private void ValidateColumns(DbRecord dbRecord)
        {
            var levelsService = DependencyResolver.Get<IDataQueryService>();
            levelsService.Validate(dbRecord);
        }

        /// <summary>
        /// Two columns are equal when their names match, and Ids are ignored; GetHashCode requires
        /// a non-null Name.
        /// </summary>
        private sealed class DataQueryColumnEqualityComparer : IEqualityComparer<DataQueryColumnFragment>
        {
            public bool Equals(DataQueryColumnFragment x, DataQueryColumnFragment y)
            {
                return x?.Name == y?.Name;
            }
            public int GetHashCode(DataQueryColumnFragment obj)
            {
                return obj.Name.GetHashCode();
            }
        }
    }
}
