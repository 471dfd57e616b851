/*
 * Wraps an SPSFragment in this namespace's DbFragment type and passes it unchanged to the
 * Valnonex.Api.DbClient base class.
 */
using Valnonex.Api.DbClient;
using Valnonex.Persistence.Contracts;
using talnerex.SPS.DataLayer;

namespace Valnonex.ServiceRepository.BizLogic.Persistence
{
    public class DbFragment : Valnonex.Api.DbClient.DbFragment
    {
        public DbFragment(SPSFragment fragment)
            : base(fragment)
        {
        }
    }
}
