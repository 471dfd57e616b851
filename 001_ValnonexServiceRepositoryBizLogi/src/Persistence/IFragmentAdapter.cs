/*
 * One row of a multi-fragment table, with its id and typed access to columns by name.
 */
using System;

namespace Valnonex.ServiceRepository.BizLogic.Persistence
{
    public interface IFragmentAdapter
    {
        Guid GetId();

        T GetValue<T>(string column);

        void SetValue<T>(string column, T value);
    }
}
