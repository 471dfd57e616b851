// Stand-in for the application platform: the fragments of a multi-fragment class of a record, new ones made by CreateFragment.
using System.Collections;
using System.Collections.Generic;
using Valnonex.Persistence.Contracts;

namespace Valnonex.ComplianceRules.BizLogic.Entities
{
    public class FragmentList<T> : IEnumerable<T> where T : DbFragment, new()
    {
        private readonly DbMultiFragment<T> _fragments;

        public FragmentList(DbMultiFragment<T> fragments)
        {
            _fragments = fragments;
        }

        public T CreateFragment() => _fragments.Add();

        public IEnumerator<T> GetEnumerator() => _fragments.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
