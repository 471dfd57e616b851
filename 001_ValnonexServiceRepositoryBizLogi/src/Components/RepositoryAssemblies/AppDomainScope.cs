/*
 * Creates a T inside a new, uniquely named application domain that copies the current domain's
 * setup, and unloads that domain on Dispose. Value is a proxy across the domain boundary, and a
 * second Dispose does nothing.
 */
using System;

namespace Valnonex.ServiceRepository.BizLogic.Components.RepositoryAssemblies
{
    sealed class AppDomainScope<T> : IDisposable where T : MarshalByRefObject
    {
        private AppDomain _domain;
        private readonly T _value;

        public AppDomainScope()
        {
            _domain = AppDomain.CreateDomain("AppDomainScope:" + Guid.NewGuid(), null, AppDomain.CurrentDomain.SetupInformation);
            var type = typeof(T);
            _value = (T)_domain.CreateInstanceAndUnwrap(type.Assembly.FullName, type.FullName);
        }

        public T Value => _value;

        public void Dispose()
        {
            if (_domain != null)
            {
                AppDomain.Unload(_domain);
                _domain = null;
            }
        }
    }
}
