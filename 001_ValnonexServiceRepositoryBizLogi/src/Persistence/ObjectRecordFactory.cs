/*
 * Creates records by resolving T from ServiceLocator.Current, so each T must be registered there.
 * The second overload also stores the callback in OnAdapterConnected before returning the record.
 */
using System;
using Valnonex.Hosting.Contracts.DependencyResolver;

namespace Valnonex.ServiceRepository.BizLogic.Persistence
{
    public class ObjectRecordFactory : IObjectRecordFactory
    {
        public T CreateRecord<T>()
            where T : ObjectRecord
        {
            return ServiceLocator.Current.GetInstance<T>();
        }

        public T CreateRecord<T>(Action<T> onAdapterConnected)
            where T : ObjectRecord
        {
            T record = ServiceLocator.Current.GetInstance<T>();
            record.OnAdapterConnected = onAdapterConnected;
            return record;
        }
    }
}
