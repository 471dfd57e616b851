// Stand-in for the application platform: binds a record to the object (and fragments) it stands for.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using talnerex.SPS.DataLayer;

namespace Valnonex.Persistence.Contracts
{
    /// <summary>The object behind a record; fragments are handed out once per class.</summary>
    public class RecordAdapter
    {
        private readonly Dictionary<string, DbFragment> _fragments = new Dictionary<string, DbFragment>(StringComparer.OrdinalIgnoreCase);

        public RecordAdapter(SPSObject source)
        {
            Source = source ?? throw new ArgumentNullException(nameof(source));
        }

        public SPSObject Source { get; }

        public string TypeName => Source.TypeName;

        public Guid GetId() => Source.ObjectID;

        public T GetFragment<T>() where T : DbFragment, new()
        {
            var probe = new T();
            if (_fragments.TryGetValue(probe.TableName, out DbFragment known) && known is T typed) return typed;
            probe.Adapter = new FragmentAdapter(Source, probe.TableName);
            _fragments[probe.TableName] = probe;
            return probe;
        }

        public DbFragment GetFragment(string className)
        {
            if (_fragments.TryGetValue(className, out DbFragment known)) return known;
            var fragment = new DbFragment(className) { Adapter = new FragmentAdapter(Source, className) };
            _fragments[className] = fragment;
            return fragment;
        }

        private readonly Dictionary<string, object> _multiFragments = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>All fragments of a multi-fragment class of the object.</summary>
        public DbMultiFragment<T> GetMultiFragment<T>() where T : DbFragment, new()
        {
            string table = new T().TableName;
            if (_multiFragments.TryGetValue(table, out object known) && known is DbMultiFragment<T> typed) return typed;
            var multi = new DbMultiFragment<T>(Source);
            _multiFragments[table] = multi;
            return multi;
        }

        /// <summary>Every fragment (row) of a class of the object, each bound to its own row.</summary>
        public IEnumerable<DbFragment> GetMultiFragment(string className) =>
            Source.GetFragmentTable(className).Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted)
                .Select(r => new DbFragment(className) { Adapter = new FragmentAdapter(Source, className, r) }).ToList();

        public bool TryGetValue(string className, string column, out object value) => GetFragment(className).Adapter.TryGetValue(column, out value);

        public T GetValue<T>(string className, string column) => GetFragment(className).Adapter.GetValue<T>(column);

        public void SetValue(string className, string column, object value) => GetFragment(className).Adapter.SetValue(column, value);

        public void SetNullValue(string className, string column) => GetFragment(className).Adapter.SetValue(column, null);

        public DataSet ToDataSet() => Source.ObjectDataSet;

        /// <summary>
        /// The n:m relation rows the record changes and has not saved yet. Relation links are written
        /// at once here (FragmentAdapter.AddRelation/RemoveRelation), so the set has no tables.
        /// </summary>
        public DataSet ToRelationDataSet() => new DataSet();

        /// <summary>A detached copy holding the current values (for OldValue).</summary>
        public RecordAdapter Copy()
        {
            var copy = new SPSObject(Source.TypeID, Source.ObjectID, false);
            foreach (DataTable table in Source.ObjectDataSet.Tables) copy.ObjectDataSet.Tables.Add(table.Copy());
            copy.ObjectDataSet.AcceptChanges();
            return new RecordAdapter(copy);
        }

        /// <summary>Writes the object (all fragments).</summary>
        public void Update() => Source.Update();

        public void Delete() => Source.Delete();
    }
}
