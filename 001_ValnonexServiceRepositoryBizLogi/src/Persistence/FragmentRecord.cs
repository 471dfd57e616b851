/*
 * A base class for records backed by one fragment adapter. Id is read from the adapter, is
 * Guid.Empty when no adapter is set, and throws on assignment unless a subclass overrides the
 * setter.
 */
using System;

namespace Valnonex.ServiceRepository.BizLogic.Persistence
{
    public class FragmentRecord
    {
        protected IFragmentAdapter Adapter
        {
            get; private set;
        }

        public virtual Guid Id
        {
            get { return Adapter == null ? Guid.Empty : Adapter.GetId(); }
            set { throw new InvalidOperationException(); }
        }

        public FragmentRecord(IFragmentAdapter adapter)
        {
            Adapter = adapter;
        }
    }
}
