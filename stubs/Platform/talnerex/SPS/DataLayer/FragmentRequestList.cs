// Stand-in for the application platform: several fragment requests loaded together; each result table is named after its class.
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace talnerex.SPS.DataLayer
{
    public class FragmentRequestList : IEnumerable<FragmentRequestBase>
    {
        private readonly List<FragmentRequestBase> _items = new List<FragmentRequestBase>();

        public void Add(FragmentRequestBase request) => _items.Add(request);

        public int Count => _items.Count;

        /// <summary>The results of the last <see cref="Load"/>, one table per request.</summary>
        public DataSet ListDataSet { get; private set; } = new DataSet();

        public void Load()
        {
            var set = new DataSet();
            foreach (FragmentRequestBase request in _items)
            {
                request.Load();
                DataTable table = request.DataSet.Tables[0];
                request.DataSet.Tables.Remove(table);
                if (set.Tables.Contains(table.TableName)) table.TableName = table.TableName + set.Tables.Count;
                set.Tables.Add(table);
            }
            ListDataSet = set;
        }

        public IEnumerator<FragmentRequestBase> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
