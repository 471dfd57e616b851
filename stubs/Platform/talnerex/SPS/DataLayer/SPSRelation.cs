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
        private readonly ObjectAttribute _attribute;
        private readonly List<Guid> _added = new List<Guid>();
        private readonly List<KeyValuePair<Guid, Guid>> _addedForFragment = new List<KeyValuePair<Guid, Guid>>();

        public SPSRelation(SPSObject owner, string className, string attributeName)
        {
            _owner = owner;
            ClassName = className;
            if (!SPSDataEngineSchemaReader.ObjectClasses[className].AttributeTable.TryGetValue(attributeName, out _attribute))
                throw new ArgumentException("Class " + className + " has no attribute " + attributeName, nameof(attributeName));
        }

        public string ClassName { get; }

        private Guid FragmentId => (Guid)_owner[ClassName]["ID"];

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

        private DataRow FragmentRow(Guid fragmentId)
            => _owner.ObjectDataSet.Tables[ClassName]?.Rows.Cast<DataRow>().FirstOrDefault(r => r.RowState != DataRowState.Deleted && r["ID"] is Guid id && id == fragmentId);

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
        }
    }
}
