// Stand-in for the application platform: the master data account service.
using System;
using System.Collections.Generic;
using Stubs.Data;
using Valnonex.Contracts.MasterData.ServiceContracts;

namespace Valnonex.MasterData.BizLogic.Services
{
    /// <summary>
    /// The account of an activity is the first account (SPSAccountClassBase.Owner) of its initiator
    /// (SPSActivityClassBase.Initiator); a reset is possible for a stored account (the stand-in has no directory to reset in).
    /// </summary>
    public class AccountService : IAccountService
    {
        public Guid GetAccountForObject(string typeName, Guid objectId)
        {
            if (!SqlDb.TableExists("SPSAccountClassBase") || !SqlDb.Columns("SPSAccountClassBase").Contains("Owner")) return Guid.Empty;
            var id = SqlDb.Scalar("SELECT a.[Expression-ObjectID] FROM SPSAccountClassBase a JOIN SPSActivityClassBase t ON a.Owner = t.Initiator WHERE t.[Expression-ObjectID] = @id LIMIT 1",
                new Dictionary<string, object> { { "@id", objectId } });
            return id is Guid g ? g : Guid.Empty;
        }

        public bool IsResetActionEnabled(Guid accountId) =>
            accountId != Guid.Empty && SqlDb.TableExists("SPSAccountClassBase")
            && Convert.ToInt64(SqlDb.Scalar("SELECT COUNT(*) FROM SPSAccountClassBase WHERE [Expression-ObjectID] = @id OR ID = @id", new Dictionary<string, object> { { "@id", accountId } })) > 0;
    }
}
