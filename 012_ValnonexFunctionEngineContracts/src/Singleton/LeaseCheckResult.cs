namespace Valnonex.FunctionEngine.Contracts.Singleton
{
    using System;

    /// <summary>
    /// Result of an exclusive-lease check for one engine.
    /// </summary>
    public class LeaseCheckResult
    {
        #region Fields

        /// <summary>
        /// EngineId of the engine being checked.
        /// </summary>
        public Guid EngineId { get; set; }

        /// <summary>
        /// Engine name.
        /// </summary>
        public string EngineName { get; set; }

        /// <summary>
        /// Assembly.
        /// </summary>
        public string Assembly { get; set; }

        /// <summary>
        /// Implementation type.
        /// </summary>
        public string ImplementationType { get; set; }

        /// <summary>
        /// Data-layer mode.
        /// </summary>
        public int DataLayerMode { get; set; }

        /// <summary>
        /// Active lease id.
        /// </summary>
        public Guid LeaseId { get; set; }

        /// <summary>
        /// Lease timestamp.
        /// </summary>
        public byte[] LeaseTimestamp { get; set; }

        /// <summary>
        /// True if the engine currently holds an active lease.
        /// </summary>
        public bool HasLease { get; set; }

        /// <summary>
        /// Worker type.
        /// </summary>
        public int WorkerType { get; set; }

        #endregion
    }
}
