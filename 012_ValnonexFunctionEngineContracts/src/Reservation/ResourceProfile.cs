using System;
using System.Collections.Generic;

namespace Valnonex.FunctionEngine.Contracts.Reservation
{
    /// <summary>
    /// The Dispatcher's sizing constants, kept in one place so they are easy to re-tune.
    /// </summary>
    public static class ResourceProfile
    {
        /// <summary>Working-set cost of one additional RealTimeTask on top of the baseline.</summary>
        public const int RealTimeTaskMarginalMb = 10;

        /// <summary>Standing cost of the Dispatcher itself.</summary>
        public const int DispatcherBaselineMb = 200;

        /// <summary>Soft headroom: keep roughly this many real-time slots free beyond what is booked.</summary>
        public const int RealTimeHeadroomK = 5;

        /// <summary>Default memory limit (MB).</summary>
        public const int DefaultMemoryLimitMb = 4096;

        /// <summary>Extra MB reserved above the peak as safety margin.</summary>
        public const int SafetyExtraMb = 150;

        /// <summary>Smallest supported memory limit (MB).</summary>
        public const int MinimumSupportedMemoryLimitMb = 1024;

        /// <summary>
        /// Estimated peak MB for one isolated task of a given DataLayerMode.
        /// </summary>
        public static readonly IReadOnlyDictionary<DataObjects.DataLayerMode, int> IsolatedMemoryMb =
            new Dictionary<DataObjects.DataLayerMode, int>
            {
                [DataObjects.DataLayerMode.Full] = 400,
                [DataObjects.DataLayerMode.Gdi] = 200,
                [DataObjects.DataLayerMode.Minimal] = 150,
                [DataObjects.DataLayerMode.None] = 80
            };

        /// <summary>Max time a real-time AllowRequest may wait.</summary>
        public static readonly TimeSpan RealTimeAllowMaxWait = TimeSpan.FromSeconds(2);
    }
}
