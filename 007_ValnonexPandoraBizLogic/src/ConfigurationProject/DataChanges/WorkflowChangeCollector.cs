using System;
using System.Collections.Generic;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.DataChanges
{
    /// <summary>
    /// Records a saved workflow (PLSLXamlComponentType) as one workflow change of the project; the workflow script
    /// generator exports its released version and rows. Keeps state like its sibling collectors: AddChangeProperties
    /// before Collect, each Collect replaces the previous result.
    /// </summary>
    public class WorkflowChangeCollector : IUpdateChangeCollector
    {
        private const string WorkflowTypeName = "PLSLXamlComponentType";

        private readonly List<ConfigurationProjectChangeBase> _result = new List<ConfigurationProjectChangeBase>();
        private string _schemaName;
        private ConfigurationProjectChangeOperation _changeType;
        private DbRecord _changedObjectRecord;
        private DbRecord _oldObjectRecord;
        private Guid _changeId;

        public bool CanHandledChange(string schemaName) => string.Equals(schemaName, WorkflowTypeName, StringComparison.OrdinalIgnoreCase);

        public int Priority => 2;

        public void AddChangeProperties(string schemaName, ConfigurationProjectChangeOperation changeType, DbRecord changedObjectRecord, DbRecord oldObjectRecord, Guid changeId)
        {
            _schemaName = schemaName;
            _changeType = changeType;
            _changedObjectRecord = changedObjectRecord;
            _oldObjectRecord = oldObjectRecord;
            _changeId = changeId;
        }

        /// <summary>The whole workflow is exported, so its fragment and relation changes need no separate record.</summary>
        public void AddFragmentChanges(IEnumerable<(Guid Id, List<string> Attributes, int ChangeType, string SchemaName, Guid? Owner, int? Lcid, string DisplayExpression)> fragmentChanges)
        {
        }

        public void AddRelationChanges(IEnumerable<(Guid Id, Guid InnerAttribute, Guid OuterAttribute, int ChangeType, string SchemaName)> relationChanges)
        {
        }

        public void Collect(Valnonex.Pandora.Contracts.ConfigurationProject.ConfigurationProject project = null)
        {
            _result.Clear();
            DbRecord record = _changedObjectRecord ?? _oldObjectRecord;
            if (record == null) return;

            _result.Add(new ConfigurationProjectWorkflowChange(_changeId)
            {
                SchemaName = _schemaName,
                ObjectId = record.Id,
                Operation = _changeType,
            });
        }

        public IList<ConfigurationProjectChangeBase> GetChanges() => _result;
    }
}
