/*
 * Wraps an SPSObject as a DbObject and hands it to the Valnonex.Api.DbClient base class with no
 * added behavior.
 */
using Valnonex.Api.DbClient;
using talnerex.SPS.DataLayer;

namespace Valnonex.ServiceRepository.BizLogic.Persistence
{
    public class DbObject : Valnonex.Api.DbClient.DbObject
    {
        public DbObject(SPSObject spsObject)
            : base(spsObject)
        {
        }
    }
}
