// Stand-in for the application platform: reads and writes the columns of one fragment of an object.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Stubs.Data;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Schema.Internal;

namespace Valnonex.Persistence.Contracts
{
    /// <summary>
    /// The first row of class <see cref="ClassName"/> of an object (created on the first write when the
    /// object has none). Values are converted to the asked type (GUID text, numbers, enums, nullables).
    /// </summary>
    public class FragmentAdapter
    {
        public FragmentAdapter(SPSObject owner, string className)
        {
            Owner = owner;
            ClassName = className;
        }

        /// <summary>An adapter of one given row (a fragment of a multi-fragment class).</summary>
        public FragmentAdapter(SPSObject owner, string className, DataRow row) : this(owner, className)
        {
            _row = row;
        }

        private readonly DataRow _row;

        public SPSObject Owner { get; }
        public string ClassName { get; }

        /// <summary>The fragment row (null while the object has none).</summary>
        public DataRow Source => _row ?? (Owner.GetFragmentCount(ClassName) > 0 ? Owner[ClassName] : null);

        private DataRow WritableRow => Source ?? Owner.AddFragment(ClassName, Owner.CreateFragment(ClassName));

        public T GetValue<T>(string column)
        {
            DataRow row = Source;
            if (row == null || !row.Table.Columns.Contains(column)) return default(T);
            return ValueConvert.To<T>(row.RowState == DataRowState.Deleted ? row[column, DataRowVersion.Original] : row[column]);
        }

        public bool TryGetValue(string column, out object value)
        {
            DataRow row = Source;
            value = row != null && row.Table.Columns.Contains(column) && !(row[column] is DBNull) ? row[column] : null;
            return value != null;
        }

        /// <summary>The column's value as T when the row has one.</summary>
        public bool TryGetValue<T>(string column, out T value)
        {
            bool found = TryGetValue(column, out object raw);
            value = found ? ValueConvert.To<T>(raw) : default(T);
            return found;
        }

        public bool ContainsColumn(string column) => Owner.GetFragmentTable(ClassName).Columns.Contains(column);

        public void SetValue<T>(string column, T value) => SetValue(column, (object)value);

        public void SetValue(string column, object value)
        {
            DataRow row = WritableRow;
            if (!row.Table.Columns.Contains(column))
                throw new ArgumentException("Class " + ClassName + " has no column " + column, nameof(column));
            row[column] = ValueConvert.ToColumn(value, row.Table.Columns[column].DataType);
        }

        public void SetNullValue(string column) => SetValue(column, null);

        /// <summary>The IDs an n:m relation attribute of this fragment points at (SchemaObjectAttribute.RelationTable).</summary>
        public IEnumerable<Guid> GetRelations(string attributeName)
        {
            DataRow row = Source;
            if (row == null) return new Guid[0];
            if (!SPSDataEngineSchemaReader.ObjectClasses.TryGetValue(ClassName, out ObjectClass cls) || !cls.AttributeTable.TryGetValue(attributeName, out ObjectAttribute attr) || attr.RelationTable == null)
                throw new InvalidOperationException("No n:m relation " + ClassName + "." + attributeName + " in SchemaObjectAttribute");
            DataTable t = SqlDb.Query("SELECT " + Asql.Quote(attr.RelationTargetColumn ?? "ID") + " FROM " + Asql.Quote(attr.RelationTable) + " WHERE " + Asql.Quote(attr.Name) + " = @id",
                new Dictionary<string, object> { { "@id", row["ID"] } });
            return t.Rows.Cast<DataRow>().Where(r => !(r[0] is DBNull)).Select(r => ValueConvert.To<Guid>(r[0])).ToList();
        }

        /// <summary>Writes this fragment's table of the object.</summary>
        /// <summary>Links this fragment to a target of an n:m relation attribute (a row of its relation table).</summary>
        public void AddRelation(string attributeName, Guid targetId)
        {
            if (GetRelations(attributeName).Contains(targetId)) return;
            ObjectAttribute attr = SPSDataEngineSchemaReader.ObjectClasses[ClassName].AttributeTable[attributeName];
            SqlDb.Execute("INSERT INTO " + Asql.Quote(attr.RelationTable) + " (" + Asql.Quote(attr.Name) + ", " + Asql.Quote(attr.RelationTargetColumn ?? "ID") + ") VALUES (@id, @target)",
                new Dictionary<string, object> { { "@id", Source["ID"] }, { "@target", targetId } });
        }

        /// <summary>Removes the link to a target of an n:m relation attribute.</summary>
        public void RemoveRelation(string attributeName, Guid targetId)
        {
            if (!GetRelations(attributeName).Contains(targetId)) return;
            ObjectAttribute attr = SPSDataEngineSchemaReader.ObjectClasses[ClassName].AttributeTable[attributeName];
            SqlDb.Execute("DELETE FROM " + Asql.Quote(attr.RelationTable) + " WHERE " + Asql.Quote(attr.Name) + " = @id AND " + Asql.Quote(attr.RelationTargetColumn ?? "ID") + " = @target",
                new Dictionary<string, object> { { "@id", Source["ID"] }, { "@target", targetId } });
        }

        public void Update()
        {
            DataTable table = Owner.ObjectDataSet.Tables[ClassName];
            if (table == null) return;
            SPSObject.SaveRows(table);
            table.AcceptChanges();
        }
    }
}
