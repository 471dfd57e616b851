// Stand-in for the application platform: the references one relation attribute of an object's fragment holds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Stubs.Data;
using talnerex.SPS.DataLayer.Schema.Internal;

namespace talnerex.SPS.DataLayer
{
    /// <summary>
    /// An n:m attribute (SchemaObjectAttribute with a RelationTable) keeps one row per reference in its
    /// relation table (the attribute's column = the fragment ID, RelationTargetColumn = the target ID);
    /// any other attribute is the fragment's own column. Added references are written by SPSObject.Update.
    /// </summary>
    public class SPSRelation
    {
        private readonly SPSObject _owner;
        private readonly SPSFragment _fragment;
        private readonly ObjectAttribute _attribute;
        private readonly List<Guid> _added = new List<Guid>();
        private readonly List<KeyValuePair<Guid, Guid>> _addedForFragment = new List<KeyValuePair<Guid, Guid>>();
        private readonly List<Guid> _removed = new List<Guid>();

        public SPSRelation(SPSObject owner, string className, string attributeName)
        {
            _owner = owner;
            ClassName = className;
            if (!SPSDataEngineSchemaReader.ObjectClasses[className].AttributeTable.TryGetValue(attributeName, out _attribute))
                throw new ArgumentException("Class " + className + " has no attribute " + attributeName, nameof(attributeName));
        }

        /// <summary>The attribute of one loaded fragment (<c>fragment.Related[className, attributeName]</c>); added references are written by SPSFragment.Update.</summary>
        public SPSRelation(SPSFragment fragment, string attributeName)
        {
            _fragment = fragment;
            ClassName = fragment.ClassName;
            if (!SPSDataEngineSchemaReader.ObjectClasses[ClassName].AttributeTable.TryGetValue(attributeName, out _attribute))
                throw new ArgumentException("Class " + ClassName + " has no attribute " + attributeName, nameof(attributeName));
        }

        public string ClassName { get; }

        internal Guid OwnFragmentId => FragmentId;

        private Guid FragmentId => _owner == null ? _fragment.FragmentID : (Guid)_owner[ClassName]["ID"];

        /// <summary>The IDs the attribute references, stored and added.</summary>
        public ArrayList GetRef()
        {
            var result = new ArrayList();
            if (_attribute.RelationTable != null)
            {
                DataTable table = SqlDb.Query("SELECT " + Asql.Quote(_attribute.RelationTargetColumn) + " FROM " + Asql.Quote(_attribute.RelationTable)
                    + " WHERE " + Asql.Quote(_attribute.Name) + " = @id", new Dictionary<string, object> { { "@id", FragmentId } });
                foreach (DataRow row in table.Rows) result.Add(row[0]);
            }
            else if (!(_owner[ClassName][_attribute.Name] is DBNull))
                result.Add(_owner[ClassName][_attribute.Name]);
            foreach (Guid id in _added) if (!result.Contains(id)) result.Add(id);
            return result;
        }

        public void AddRef(Guid targetId)
        {
            if (_attribute.RelationTable != null) _added.Add(targetId);
            else _owner[ClassName][_attribute.Name] = targetId;
        }

        /// <summary>Removes a reference (an n:m link when the object is written; a 1:n reference at once in the row).</summary>
        public void RemoveRef(Guid targetId)
        {
            if (_attribute.RelationTable != null)
            {
                if (!_added.Remove(targetId) && !_removed.Contains(targetId)) _removed.Add(targetId);
            }
            else if (_owner[ClassName][_attribute.Name] is Guid current && current == targetId)
                _owner[ClassName][_attribute.Name] = DBNull.Value;
        }

        /// <summary>The n:m links removed and not yet written, as (this fragment's ID, target ID).</summary>
        public IEnumerable<(Guid, Guid)> GetRemovedRefs() => _removed.Select(id => (FragmentId, id)).ToList();

        /// <summary>Adds a reference given as read back by <see cref="GetRef()"/>.</summary>
        public void AddRef(object targetId) => AddRef((Guid)targetId);

        /// <summary>The IDs the attribute of one fragment (of a multi class) references, stored and added.</summary>
        public ArrayList GetRef(Guid fragmentId)
        {
            var result = new ArrayList();
            if (_attribute.RelationTable != null)
            {
                DataTable table = SqlDb.Query("SELECT " + Asql.Quote(_attribute.RelationTargetColumn) + " FROM " + Asql.Quote(_attribute.RelationTable)
                    + " WHERE " + Asql.Quote(_attribute.Name) + " = @id", new Dictionary<string, object> { { "@id", fragmentId } });
                foreach (DataRow row in table.Rows) result.Add(row[0]);
            }
            else if (FragmentRow(fragmentId) is DataRow row && !(row[_attribute.Name] is DBNull))
                result.Add(row[_attribute.Name]);
            foreach (var added in _addedForFragment) if (added.Key == fragmentId && !result.Contains(added.Value)) result.Add(added.Value);
            return result;
        }

        /// <summary>Adds a reference to the attribute of one fragment (of a multi class).</summary>
        public void AddRef(Guid targetId, Guid fragmentId)
        {
            if (_attribute.RelationTable != null) _addedForFragment.Add(new KeyValuePair<Guid, Guid>(fragmentId, targetId));
            else if (FragmentRow(fragmentId) is DataRow row) row[_attribute.Name] = targetId;
            else throw new ArgumentException("No fragment " + fragmentId + " of class " + ClassName, nameof(fragmentId));
        }

        /// <summary>The rows of the target class the attribute of the fragment references (stored and added).</summary>
        public DataTable LoadTargets(Guid fragmentId)
        {
            ArrayList refs = GetRef(fragmentId);
            var p = new Dictionary<string, object>();
            for (int i = 0; i < refs.Count; i++) p["@r" + i] = refs[i];
            DataTable table = SqlDb.Query("SELECT * FROM " + Asql.Quote(_attribute.TargetClassName ?? ClassName) + " WHERE " + Asql.Quote(_attribute.TargetColumn ?? "ID")
                + (refs.Count == 0 ? " IS NULL AND 0" : " IN (" + string.Join(", ", p.Keys) + ")"), p);
            table.TableName = _attribute.TargetClassName ?? ClassName;
            return table;
        }

        /// <summary>Removes every reference the attribute of the fragment holds, written at once (in the running transaction).</summary>
        public void ClearRefs() => ClearRefs(null);

        public void ClearRefs(Transaction.SPSTransaction transaction)
        {
            var p = new Dictionary<string, object> { { "@id", FragmentId } };
            if (_attribute.RelationTable != null)
                SqlDb.Execute("DELETE FROM " + Asql.Quote(_attribute.RelationTable) + " WHERE " + Asql.Quote(_attribute.Name) + " = @id", p);
            else
                SqlDb.Execute("UPDATE " + Asql.Quote(ClassName) + " SET " + Asql.Quote(_attribute.Name) + " = NULL WHERE ID = @id", p);
            _added.Clear();
            _addedForFragment.Clear();
        }

        private DataRow FragmentRow(Guid fragmentId)
            => _owner == null ? (_fragment.FragmentID == fragmentId && !_fragment.IsEmpty ? _fragment.Row : null) : _owner.ObjectDataSet.Tables[ClassName]?.Rows.Cast<DataRow>().FirstOrDefault(r => r.RowState != DataRowState.Deleted && r["ID"] is Guid id && id == fragmentId);

        internal void Save()
        {
            foreach (var added in _addedForFragment)
                SqlDb.Execute("INSERT INTO " + Asql.Quote(_attribute.RelationTable) + " (" + Asql.Quote(_attribute.Name) + ", " + Asql.Quote(_attribute.RelationTargetColumn)
                    + ") VALUES (@id, @target)", new Dictionary<string, object> { { "@id", added.Key }, { "@target", added.Value } });
            _addedForFragment.Clear();
            foreach (Guid id in _added)
                SqlDb.Execute("INSERT INTO " + Asql.Quote(_attribute.RelationTable) + " (" + Asql.Quote(_attribute.Name) + ", " + Asql.Quote(_attribute.RelationTargetColumn)
                    + ") VALUES (@id, @target)", new Dictionary<string, object> { { "@id", FragmentId }, { "@target", id } });
            _added.Clear();
            foreach (Guid id in _removed)
                SqlDb.Execute("DELETE FROM " + Asql.Quote(_attribute.RelationTable) + " WHERE " + Asql.Quote(_attribute.Name) + " = @id AND " + Asql.Quote(_attribute.RelationTargetColumn)
                    + " = @target", new Dictionary<string, object> { { "@id", FragmentId }, { "@target", id } });
            _removed.Clear();
        }
    }
}
