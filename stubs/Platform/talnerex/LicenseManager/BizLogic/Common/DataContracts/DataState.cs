// Stand-in for the application platform: the legacy licence-management engine: the state of a changed fragment row.
using System;

namespace talnerex.LicenseManager.BizLogic.Common.DataContracts
{
    public enum DataState
    {
        Unchanged = 0,
        Added = 1,
        Modified = 2,
        Deleted = 3,
    }
}
