/*
 * Creates an instance of T inside a new AppDomain and hands back a proxy to it. The object runs
 * apart from the caller's domain until Dispose unloads that domain.
 */
using System;
using System.IO;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    internal sealed class Isolated<T> : IDisposable where T : MarshalByRefObject
    {
        private AppDomain _domain;
        private static object _lock = new object();

        public Isolated(string appFolder = null, string privateBinPath = null)
            : this(appFolder, privateBinPath, false)
        {
        }

        public Isolated(string appFolder, string privateBinPath, bool useShadowCopy)
        {
            // Starts from the current domain's setup and overrides only the options that were
            // given. An application folder also switches loader optimization to MultiDomainHost.
            AppDomainSetup appDomainSetup = AppDomain.CurrentDomain.SetupInformation;
            if (privateBinPath != null)
            {
                appDomainSetup.PrivateBinPath = privateBinPath;
            }
            if (appFolder != null)
            {
                appDomainSetup.LoaderOptimization = LoaderOptimization.MultiDomainHost;
                appDomainSetup.ApplicationBase = appFolder;
            }
            if (useShadowCopy)
            {
                appDomainSetup.ShadowCopyFiles = "true";
            }
            _domain = AppDomain.CreateDomain("Isolated:" + Guid.NewGuid(), null, appDomainSetup);
            var typeOfT = typeof(T);
            string assemblyPath = typeOfT.Assembly.Location;
            var bytes = File.ReadAllBytes(assemblyPath);

            // _lock is static in a generic class, so it is shared per T and serialises loads of
            // T's assembly bytes across instances.
            lock (_lock)
            {
                _domain.Load(bytes);
            }

            Value = (T)_domain.CreateInstanceAndUnwrap(typeOfT.Assembly.FullName, typeOfT.FullName ?? "");
        }

        public T Value { get; private set; }

        public void Dispose()
        {
            if (Value != null)
            {
                Value = default(T);
            }

            if (_domain != null)
            {
                // Nulling the field after unloading makes a second Dispose do nothing.
                AppDomain.Unload(_domain);
                _domain = null;
            }
        }
    }
}
