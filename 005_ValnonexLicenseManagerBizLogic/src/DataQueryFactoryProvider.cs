namespace Valnonex.LicenseManager.BizLogic
{
    using System;
    using Valnonex.Contracts.LicenseManagement.ServiceContracts;

    /// <summary>
    /// Hands the registered data query factory to code that has no access to the container; the registrator initialises it.
    /// </summary>
    public static class DataQueryFactoryProvider
    {
        private static Func<IDataQueryFactory> _factory;

        public static void Init(Func<IDataQueryFactory> factory)
        {
            _factory = factory;
        }

        public static IDataQueryFactory Factory
        {
            get
            {
                if (_factory == null)
                    throw new InvalidOperationException("DataQueryFactoryProvider is not initialised");
                return _factory();
            }
        }
    }
}
