/*
 * Turns Global Localization updates into ConfigurationProjectGlobalLocalizationChange entries for
 * the configuration project. The observer first hands over fragment changes through
 * AddFragmentChanges, then passes the changed schema and operation through AddChangeProperties.
 * Collect then filters the stored fragments, looks up string values through IDbProvider and fills
 * the list that GetChanges returns. Only a schema name accepted by CanHandledChange together with
 * the Update operation produces entries; in every other case Collect leaves the list empty.
 * Relation changes are accepted but not stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Common;
using Valnonex.Pandora.BizLogic.ConfigurationProject.DataChanges;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.Layout.Exporter
{
    /// <summary>
    /// Collection configuration project changes for Global Localization
    /// </summary>
    public class GlobalLocalizationChangeCollector : IUpdateChangeCollector
    {
        /// <summary>
        /// Holds the latest batch of fragment changes. The schemaName picks string rows or
        /// limitation rows, and ownerFragmentId names the string that a limitation belongs to.
        /// </summary>
        private readonly List<(Guid stringFragmentId, List<string> schemasName, int operation, string schemaName, Guid? ownerFragmentId, int? ownerType, string fragmentGroup)> _fragmentChanges = new List<(Guid stringFragmentId, List<string> schemasName, int operation, string schemaName, Guid? ownerFragmentId, int? ownerType, string fragmentGroup)>();
        /// <summary>
        /// GetChanges hands out this same list instance, so the next Collect clears what an earlier
        /// caller received.
        /// </summary>
        private readonly List<ConfigurationProjectChangeBase> _result = new List<ConfigurationProjectChangeBase>();
        private readonly IDbProvider _dbProvider;
        private string _schemaName;
        private ConfigurationProjectChangeOperation _changeType;

        public GlobalLocalizationChangeCollector(IDbProvider dbProvider)
        {
            _dbProvider = dbProvider;
        }

        // The observer passes the changes under the interface's element names; they are the same
        // values in the same order.
        void IUpdateChangeCollector.AddFragmentChanges(IEnumerable<(Guid Id, List<string> Attributes, int ChangeType, string SchemaName, Guid? Owner, int? Lcid, string DisplayExpression)> fragmentChanges) => AddFragmentChanges(fragmentChanges);

        void IUpdateChangeCollector.AddRelationChanges(IEnumerable<(Guid Id, Guid InnerAttribute, Guid OuterAttribute, int ChangeType, string SchemaName)> relationChanges) => AddRelationChanges(relationChanges);

        public void AddFragmentChanges(
            IEnumerable<(Guid stringFragmentId, List<string> schemasName, int operation, string schemaName, Guid? ownerFragmentId, int? ownerType, string fragmentGroup)>
             fragmentChanges)
        {
            // Each call replaces the previous batch rather than appending to it, so only the last
            // set given before Collect is used.
            _fragmentChanges.Clear();
            _fragmentChanges.AddRange(fragmentChanges);
        }

        public void AddRelationChanges(IEnumerable<(Guid relationFragmentId, Guid schemaObjectInfoIdLeft, Guid schemaObjectInfoIdRight, int operation, string relationSchemaName)> relationChanges)
        {
        }

        /// <inheritdoc />
        public void AddChangeProperties(string schemaName, ConfigurationProjectChangeOperation changeType, DbRecord changedObjectRecord, DbRecord oldObjectRecord, Guid changeId)
        {
            // Only the schema name and operation are kept. Collect reads both, so this call must
            // come before it.
            _schemaName = schemaName;
            _changeType = changeType;
        }

        /// <inheritdoc />
        public bool CanHandledChange(string schemaName) => ConfigurationProjectChangeObserver.GlobalLocalization.Equals(schemaName, StringComparison.InvariantCultureIgnoreCase);

        /// <inheritdoc />
        public int Priority => 2;

        /// <inheritdoc />
        public IList<ConfigurationProjectChangeBase> GetChanges() => _result;

        /// <inheritdoc />
        public void Collect(Contracts.ConfigurationProject.ConfigurationProject project = null)
        {
            // Cleared first so that a call which returns early leaves no entries from a previous
            // run.
            _result.Clear();

            if (!CanHandledChange(_schemaName))
                return;

            if (_changeType == ConfigurationProjectChangeOperation.Update)
            {
                CollectLocalizationChanges();
            }
        }

        private void CollectLocalizationChanges()
        {
            var changes = new List<(Guid id, string entityType, ConfigurationProjectChangeOperation operation)>();
            // Direct string changes are the fragments whose schema is PDRLocalizationStringClass
            // in any letter case. Their values are loaded in one query keyed by fragment id, and
            // each one keeps its own operation, cast from the stored int.
            var stringChanges = _fragmentChanges.Where(c => c.schemaName.Equals("PDRLocalizationStringClass", StringComparison.InvariantCultureIgnoreCase)).ToArray();
            var stringData = GetStringsValues("PDRLocalizationStringClass", stringChanges.Select(sf => sf.stringFragmentId).ToArray());
            foreach (var fragmentChange in stringChanges)
            {
                // A string id with no database row gives a null value. The value is stored in the
                // tuple's entityType slot, which becomes the SchemaName of the change.
                var value = stringData.Where(s => s.id == fragmentChange.stringFragmentId).Select(s => s.value).FirstOrDefault();
                changes.Add((fragmentChange.stringFragmentId, value, (ConfigurationProjectChangeOperation)fragmentChange.operation));
            }

            // Limitation rows (schema PDRLocalizationStringClass-CI with an ownerType) are
            // reported as an Update of their owning string, so the lookup uses ownerFragmentId
            // against the string class. A missing owner becomes Guid.Empty, and two limitations of
            // one string give two entries.
            var limitationChanges = _fragmentChanges.Where(c => c.schemaName.Equals("PDRLocalizationStringClass-CI", StringComparison.InvariantCultureIgnoreCase) && c.ownerType.HasValue).ToArray();
            stringData = GetStringsValues("PDRLocalizationStringClass", limitationChanges.Select(sf => sf.ownerFragmentId ?? default).ToArray());
            foreach (var limitation in limitationChanges.Select(c => c.ownerFragmentId ?? default))
            {
                var value = stringData.Where(s => s.id == limitation).Select(s => s.value).FirstOrDefault();
                changes.Add((limitation, value, ConfigurationProjectChangeOperation.Update));
            }

            changes.ForEach(c => _result.Add(new ConfigurationProjectGlobalLocalizationChange()
            {
                ObjectId = c.id,
                Operation = c.operation,
                SchemaName = c.entityType
            }));
        }

        private (Guid id, string value)[] GetStringsValues(string className, IReadOnlyCollection<Guid> ids)
        {
            // A null or empty id list returns an empty array without running a query.
            if (ids == null || ids.Count <= 0)
                return Array.Empty<(Guid id, string value)>();

            // Loads ID and Value for the given ids with an IN condition, and passes Value through
            // ConvertHelper.ParseString.
            return _dbProvider.GetData(className, "ID, Value", AsqlHelper.BuildInCondition("ID", ids), r => (ID: (Guid)r["ID"], Value: ConvertHelper.ParseString(r["Value"])));
        }
    }
}
