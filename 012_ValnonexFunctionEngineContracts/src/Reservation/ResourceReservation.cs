/*
 * Holds a memory reservation in megabytes for one task, along with its worker class, data layer
 * mode and function type. The owner passes a release callback, and disposing runs it at most once,
 * even if Dispose is called repeatedly or from several threads.
 */
using Valnonex.FunctionEngine.Contracts.DataObjects;

namespace Valnonex.FunctionEngine.Contracts.Reservation;

public sealed class ResourceReservation : IDisposable
{
    public ResourceReservation(Guid taskId, WorkerType @class, DataLayerMode mode, FunctionType functionType, int reservedMb, Action<ResourceReservation> onDispose)
    {
        _onDispose = onDispose;

        ReservationId = System.Guid.NewGuid();
        TaskId = taskId;
        Class = @class;
        Mode = mode;
        FunctionType = functionType;
        ReservedMb = reservedMb;
        CreatedAt = System.DateTime.UtcNow;
    }

    public Guid ReservationId { get; }
    public Guid TaskId { get; }
    public WorkerType Class { get; }
    public DataLayerMode Mode { get; }
    public FunctionType FunctionType { get; }
    public int ReservedMb { get; }
    public DateTime CreatedAt { get; }

    public bool IsDisposed => System.Threading.Volatile.Read(ref _disposed) != 0;
    private Action<ResourceReservation>? _onDispose;
    private int _disposed;
    public void Dispose()
    {
        // The first caller flips _disposed from 0 to 1; every later call returns here.
        if (System.Threading.Interlocked.CompareExchange(location1: ref _disposed, 1, 0) != 0) return;
        // Swapping in null drops the callback reference once it has been taken for this release.
        var cb = Interlocked.Exchange(location1: ref _onDispose, null);
        cb?.Invoke(this);
    }

    public override string ToString() =>
        $"Reservation[{ReservationId:N}] Task={TaskId:N} Class={Class} Mode={Mode} ReservedMb={ReservedMb}";
}
