/*
 * Turns a batch of fragment changes from an update observer into at most one create-type
 * data-definition change for a pickup schema. AddChangeProperties stores the schema name and
 * change id, and AddFragmentChanges replaces the buffered fragment batch. Collect then builds one
 * parent change that holds one fragment sub-change per buffered entry, and GetChanges returns the
 * list Collect filled. This collector takes a schema only when the schema service reports a pickup
 * of that name. The stored fields persist between calls, so both Add methods must run before
 * Collect for each change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Pandora.BizLogic.ConfigurationProject.Schema;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.DataChanges
{
    public class PickupChangeCollector : IUpdateChangeCollector, IChangeCollector
    {
        /// <summary>
        /// Used only to decide whether a schema name is a pickup that this collector handles.
        /// </summary>
        private readonly ISchemaService _schemaService;
        
        public PickupChangeCollector(ISchemaService schemaService)
        {
            _schemaService = schemaService;
        }
        
        /// <summary>
        /// Set by AddChangeProperties; Collect reads only the schema name and the change id.
        /// </summary>
        private string _schemaName;
        private ConfigurationProjectChangeOperation _changeType;
        private DbRecord _changedObjectRecord;
        private Guid _changeId;
        
        /// <summary>
        /// Cleared and refilled by each Collect and returned as the same instance by GetChanges, so
        /// a list a caller already holds changes on the next Collect.
        /// </summary>
        private readonly List<ConfigurationProjectChangeBase> _result = new List<ConfigurationProjectChangeBase>();
        
        #region IUpdateChangeCollector

        /// <summary>
        /// Holds the batch from the latest AddFragmentChanges call; when NewId is present, it
        /// replaces TableId as the id of the emitted fragment.
        /// </summary>
        private readonly List<(Guid TableId, List<string> ColumnNames, int FragmentChangeType, string Condition, Guid? NewId, int? Position, string data)> _fragmentChanges =
            new List<(Guid, List<string>, int, string, Guid?, int?, string)>();
        
        // The observer passes the changes under the interface's element names; they are the same
        // values in the same order.
        void IUpdateChangeCollector.AddFragmentChanges(IEnumerable<(Guid Id, List<string> Attributes, int ChangeType, string SchemaName, Guid? Owner, int? Lcid, string DisplayExpression)> fragmentChanges) => AddFragmentChanges(fragmentChanges);

        void IUpdateChangeCollector.AddRelationChanges(IEnumerable<(Guid Id, Guid InnerAttribute, Guid OuterAttribute, int ChangeType, string SchemaName)> relationChanges) => AddRelationChanges(relationChanges);

        public void AddFragmentChanges(
            IEnumerable<(Guid TableId, List<string> ColumnNames, int FragmentChangeType, string Condition, Guid? NewId, int? Position, string data)> fragmentChanges)
        {
            // Clearing first makes each call replace the buffered batch rather than append to it.
            _fragmentChanges.Clear();
            _fragmentChanges.AddRange(fragmentChanges);
        }

        public void AddRelationChanges(IEnumerable<(Guid relationTableID,
            Guid leftItemId,
            Guid rightItemId,
            int changeType,
            string condition)> relationChanges)
        {
        }

        public void AddChangeProperties(
            string schemaName,
            ConfigurationProjectChangeOperation changeType,
            DbRecord changedObjectRecord,
            DbRecord oldObjectRecord,
            Guid changeId)
        {
            _schemaName = schemaName;
            _changeType = changeType;
            _changedObjectRecord = changedObjectRecord;
            _changeId = changeId;
        }

        #endregion // IUpdateChangeCollector
        
        #region IChangeCollector

        public bool CanHandledChange(string schemaName)
        {
            return _schemaService.PickupExists(schemaName);
        }

        public int Priority => 3;

        public IList<ConfigurationProjectChangeBase> GetChanges()
        {
            return _result;
        }
        
        public void Collect(Valnonex.Pandora.Contracts.ConfigurationProject.ConfigurationProject project = null)
        {
            _result.Clear();

            // The parent is always a Create for the stored schema and change id, whatever
            // operation AddChangeProperties stored.
            ConfigurationProjectDdChange objectChange = new ConfigurationProjectDdChange
            {
                SchemaName = _schemaName,
                ObjectId = _changeId,
                Operation = ConfigurationProjectChangeOperation.Create,
            };
            
            foreach (var change in _fragmentChanges)
            {
                // Example: TableId T with NewId N gives a fragment id of N; with NewId null it
                // gives T.
                var newId = change.NewId ?? change.TableId;

                var changeDetails = new ConfigurationProjectFragmentChangeDetails
                {
                    AffectedArtifactType = ConfigurationProjectChangeAffectedArtifactType.DataFragment,
                    Data = change.data,
                };
                changeDetails.SetNewID(newId);
                
                // Example: Delete with NewId null maps to Delete, but Delete with NewId set maps
                // to Create; Modify likewise maps to Update or Create. Unlisted types keep the
                // Operation the details object started with.
                changeDetails.Operation = (change.FragmentChangeType) switch
                {
                    DataChangeManager.FragmentChangeType.Create => ConfigurationProjectChangeOperation.Create,
                    DataChangeManager.FragmentChangeType.Delete => change.NewId == null ? ConfigurationProjectChangeOperation.Delete : ConfigurationProjectChangeOperation.Create,
                    DataChangeManager.FragmentChangeType.Modify => change.NewId == null ? ConfigurationProjectChangeOperation.Update : ConfigurationProjectChangeOperation.Create,
                    _ => changeDetails.Operation
                };

                objectChange.AddSubChange(changeDetails);
            }

            // An empty batch adds no parent, so GetChanges then returns an empty list.
            if (objectChange.SubChange.Any())
            {
                _result.Add(objectChange);
            }
        }
        
        #endregion //IChangeCollector
    }
}
