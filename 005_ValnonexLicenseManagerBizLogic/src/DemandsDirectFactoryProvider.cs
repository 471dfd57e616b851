namespace Valnonex.LicenseManager.BizLogic
{
    using System;
    using Valnonex.Contracts.LicenseManagement.ServiceContracts;

    /// <summary>
    /// Hands the registered demands factory to code that has no access to the container; the registrator initialises it.
    /// </summary>
    public static class DemandsDirectFactoryProvider
    {
        private static Func<IDemandsDirectFactory> _factory;

        public static void Init(Func<IDemandsDirectFactory> factory)
        {
            _factory = factory;
        }

        public static IDemandsDirectFactory Factory
        {
            get
            {
                if (_factory == null)
                    throw new InvalidOperationException("DemandsDirectFactoryProvider is not initialised");
                return _factory();
            }
        }
    }
}
