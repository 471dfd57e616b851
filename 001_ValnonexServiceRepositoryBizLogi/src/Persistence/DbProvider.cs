/*
 * Offers the Api.DbClient DbProvider under this service's IDbProvider contract, passing the
 * dependency resolver to the base class.
 */
using Valnonex.Api.DbClient;
using Valnonex.Hosting.Contracts;

namespace Valnonex.ServiceRepository.BizLogic.Persistence
{
    public class DbProvider : Api.DbClient.DbProvider, Contracts.Components.IDbProvider
    {
        public DbProvider(IDependencyResolver resolver) : base(resolver)
        {
        }

    }
}
