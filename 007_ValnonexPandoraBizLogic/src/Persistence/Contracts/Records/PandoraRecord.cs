using System;
using System.Data;
using System.Linq;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Base of the module's records: typed access to the fragments the record's object holds.</summary>
    public abstract class PandoraRecord : DbRecord
    {
        /// <summary>Every fragment of one class (the rows of that class for this object).</summary>
        protected T[] FragmentsOf<T>() where T : DbFragment, new()
        {
            var tableName = new T().TableName;
            DataTable table = Adapter?.ToDataSet().Tables[tableName];
            if (table == null) return new T[0];
            return table.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted)
                .Select(r => { var f = new T(); (f as PandoraFragment)?.BindRow(r); return f; }).ToArray();
        }

        /// <summary>The audience (PDRAudienceClass) of the object.</summary>
        public AudienceFragment Audience => Adapter?.GetFragment<AudienceFragment>();
    }

    /// <summary>
    /// Base of the module's fragments: a column reads and writes the object's row of the class
    /// (through the adapter) or, for the fragments of a many-row class, its own row.
    /// </summary>
    public abstract class PandoraFragment : DbFragment
    {
        private DataRow _row;

        protected PandoraFragment(string tableName) : base(tableName)
        {
        }

        public void BindRow(DataRow row) => _row = row;

        public new Guid Id => _row != null ? Get<Guid>("ID") : base.Id;

        /// <summary>The row state of a bound row (Unchanged for the single-row fragments).</summary>
        public DataRowState RowState => _row?.RowState ?? DataRowState.Unchanged;

        protected T Get<T>(string column)
        {
            if (_row == null) return Adapter == null ? default(T) : Adapter.GetValue<T>(column);
            return _row.Table.Columns.Contains(column) ? Stubs.Data.ValueConvert.To<T>(_row[column]) : default(T);
        }

        protected void Set(string column, object value)
        {
            if (_row == null) Adapter.SetValue(column, value);
            else _row[column] = Stubs.Data.ValueConvert.ToColumn(value, _row.Table.Columns[column].DataType);
        }
    }
}
