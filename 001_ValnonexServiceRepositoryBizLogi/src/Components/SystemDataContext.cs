/*
 * Exposes the DbClient system data context under this namespace without adding any members.
 */
using Valnonex.Api.DbClient;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    public class SystemDataContext: Api.DbClient.SystemDataContext
    {
    }
}
