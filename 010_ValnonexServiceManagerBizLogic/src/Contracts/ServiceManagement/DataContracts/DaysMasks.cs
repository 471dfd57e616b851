/*
 * Weekday bit flags from Monday 1 to Sunday 64; for example, Monday | Friday is 17.
 */
using System;

namespace Valnonex.Contracts.ServiceManagement.DataContracts
{
    [Flags]
    public enum DaysMasks
    {
        None = 0,
        Monday = 1,
        Tuesday = 2,
        Wednesday = 4,
        Thursday = 8,
        Friday = 16,
        Saturday = 32,
        Sunday = 64
    }
}
