/*
 * Result kinds and bitwise change flags for time-tracking checks; 0x0003 marks both activity-type
 * and duration changes.
 */
namespace Valnonex.ServiceManager.BizLogic.Utility
{
    using System;

    internal enum CheckTimeTrackingRecordResultType : int
    {
        NoChanges,
        IsNew,
        Changed
    }

    [Flags]
    internal enum CheckTimeTrackingRecordChanges : int
    {
        ActivityType = 0x0001,
        Duration = 0x0002
    }
}
