// Stand-in for the application platform: the fragment requests of an object request.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace talnerex.SPS.DataLayer
{
    public class FragmentRequestCollection : IEnumerable<FragmentRequestBase>
    {
        private readonly List<FragmentRequestBase> _items = new List<FragmentRequestBase>();

        public void Add(FragmentRequestBase request) => _items.Add(request);

        /// <summary>Adds a request for all columns of a class.</summary>
        public void Add(string className) => Add(new FragmentRequestBase(className, ColumnSelectOption.All));

        public int Count => _items.Count;

        public FragmentRequestBase this[string className]
            => _items.FirstOrDefault(r => string.Equals(r.ClassName, className, StringComparison.OrdinalIgnoreCase));

        public IEnumerator<FragmentRequestBase> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
