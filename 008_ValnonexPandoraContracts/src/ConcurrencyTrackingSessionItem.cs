using System;

namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// One user's connection watching an object. Two items are equal when user and connection
    /// are, so a new item can find and remove a stored one.
    /// </summary>
    public class ConcurrencyTrackingSessionItem : IEquatable<ConcurrencyTrackingSessionItem>
    {
        public ConcurrencyTrackingSessionItem(Guid userId, string userName, string connectionId)
        {
            UserId = userId;
            UserName = userName;
            ConnectionId = connectionId;
        }

        public Guid UserId { get; }

        public string UserName { get; }

        public string ConnectionId { get; }

        public bool Equals(ConcurrencyTrackingSessionItem other) =>
            other != null && UserId == other.UserId && ConnectionId == other.ConnectionId;

        public override bool Equals(object obj) => Equals(obj as ConcurrencyTrackingSessionItem);

        public override int GetHashCode() => UserId.GetHashCode() ^ (ConnectionId?.GetHashCode() ?? 0);
    }
}
