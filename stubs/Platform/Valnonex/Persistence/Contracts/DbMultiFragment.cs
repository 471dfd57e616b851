// Stand-in for the application platform: the fragments of a multi-fragment class of one object.
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using talnerex.SPS.DataLayer;

namespace Valnonex.Persistence.Contracts
{
    /// <summary>
    /// Every row of class T.TableName of the object, removed ones included (IsDeleted) until the record
    /// is written; Add makes a new row, Remove marks one removed.
    /// </summary>
    public class DbMultiFragment<T> : IEnumerable<T> where T : DbFragment, new()
    {
        private readonly SPSObject _owner;
        private readonly string _table;
        private readonly Dictionary<DataRow, T> _fragments = new Dictionary<DataRow, T>();

        public DbMultiFragment(SPSObject owner)
        {
            _owner = owner;
            _table = new T().TableName;
        }

        public int Count => _owner.GetFragmentCount(_table);

        public T Add()
        {
            DataRow row = _owner.AddFragment(_table, _owner.CreateFragment(_table));
            return Wrap(row);
        }

        public void Remove(T fragment) => fragment.Adapter.Source?.Delete();

        public T CreateFragment() => Add();

        public void RemoveFragment(System.Guid id) => Remove(this.First(f => f.Id == id));

        /// <summary>Whether the object has a fragment (removed ones included) with the ID.</summary>
        public bool Contains(System.Guid id) => this.Any(f => f.Id == id);

        /// <summary>The fragment with the ID.</summary>
        public T this[System.Guid id] => this.First(f => f.Id == id);

        private T Wrap(DataRow row)
        {
            if (!_fragments.TryGetValue(row, out T fragment))
                _fragments[row] = fragment = new T { Adapter = new FragmentAdapter(_owner, _table, row) };
            return fragment;
        }

        public IEnumerator<T> GetEnumerator()
            => _owner.GetFragmentTable(_table).Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Detached).Select(Wrap).ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
