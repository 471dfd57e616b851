// Stand-in for the application platform: the master data account service.
using System;

namespace Valnonex.Contracts.MasterData.ServiceContracts
{
    public interface IAccountService
    {
        Guid GetAccountForObject(string typeName, Guid objectId);

        bool IsResetActionEnabled(Guid accountId);
    }
}
