/*
 * Carries the two sides of a task allowance exchange: an immutable request with the task id,
 * worker class, data-layer mode, function type and enqueue time, and a result that either holds a
 * reservation or a rejection reason.
 */
using System;

namespace Valnonex.FunctionEngine.Contracts.Reservation
{
    /// <summary>
    /// Payload of an allowance request for a task; answered with an <see cref="AllowResult"/>
    /// carrying the resulting <see cref="ResourceReservation"/>.
    /// </summary>
    public sealed class AllowRequest
    {
        public AllowRequest(Guid taskId, DataObjects.WorkerType @class, DataObjects.DataLayerMode mode,
            FunctionType functionType, DateTime enqueuedAt)
        {
            TaskId = taskId; Class = @class; Mode = mode; FunctionType = functionType; EnqueuedAt = enqueuedAt;
        }
        public Guid TaskId { get; }
        public DataObjects.WorkerType Class { get; }
        public DataObjects.DataLayerMode Mode { get; }
        public FunctionType FunctionType { get; }
        public DateTime EnqueuedAt { get; }
    }

    public sealed class AllowResult
    {
        public Allowance Status { get; }
        public string Reason { get; }
        public ResourceReservation Reservation { get; }   // null when not Allowed

        /// <summary>
        /// Private, so results are created only through Allowed or Rejected, which set the status,
        /// reason and reservation together.
        /// </summary>
        private AllowResult(Allowance status, string reason, ResourceReservation reservation)
        { Status = status; Reason = reason; Reservation = reservation; }

        public static AllowResult Allowed(ResourceReservation reservation) =>
            new AllowResult(Allowance.Allowed, "allowed", reservation);

        public static AllowResult Rejected(string reason) =>
            new AllowResult(Allowance.Rejected, reason, null);

        /// <summary>
        /// Rejected results hold no reservation, so only Allowed results print reserved megabytes;
        /// others print status and reason.
        /// </summary>
        public override string ToString() => Status == Allowance.Allowed
            ? $"Allowed ({Reservation.ReservedMb} MB)" : $"{Status}: {Reason}";
    }
}
