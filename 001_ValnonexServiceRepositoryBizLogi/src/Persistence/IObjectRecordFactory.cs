/*
 * Creates ObjectRecord subtypes; the second overload also takes an Action over the new record
 * type.
 */
using System;

namespace Valnonex.ServiceRepository.BizLogic.Persistence
{
    public interface IObjectRecordFactory
    {
		T CreateRecord<T>() where T : ObjectRecord;

        T CreateRecord<T>(Action<T> onAdapterConnected) where T : ObjectRecord;
    }
}
