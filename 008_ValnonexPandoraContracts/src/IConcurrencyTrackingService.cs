using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Track changes of objects concurrently from multiple vectors
    /// simultanously.
    /// </summary>
    public interface IConcurrencyTrackingService
    {
        /// <summary>
        /// Raised when a tracked object is changed.
        /// </summary>
        event EventHandler<ConcurrencyTrackingNotificationEventArgs> NotifyObjectChanged;

        /// <summary>
        /// Raised when a tracked object is deleted.
        /// </summary>
        event EventHandler<ConcurrencyTrackingNotificationEventArgs> NotifyObjectDeleted;

        /// <summary>
        /// Returns subscription details for an object
        /// after currently connected participants are subscribed to follow
        /// changes of the object identified by <paramref name="objectId"/>
        /// </summary>
        /// <param name="userId">Unique accross the system identifier of a user participaing the subscription</param>
        /// <param name="userName">User name</param>
        /// <param name="objectId">An object the subscription is taken for</param>
        /// <param name="connectionId">Unique accross the system identifier of a client connection</param>
        /// <returns>Detail infromation of subscriptions for the given object</returns>
        /// <remarks>All subscriptions are deleted automatically by server when a client connection is closed even in the case when the closure is unnoticed by the cliend, fe. connection interruption</remarks>
        IEnumerable<ConcurrencyTrackingSessionItem> Subscribe(Guid userId, string userName, Guid objectId, string connectionId);

        /// <summary>
        /// Returns subscription details for an object
        /// after currently connected participants are unsubscribed forever to follow
        /// changes of the object identified by <paramref name="objectId"/>
        /// </summary>
        /// <param name="userId">Unique accross the system identifier of a user participaing the subscription</param>
        /// <param name="userName">User name</param>
        /// <param name="objectId">An object the subscription is taken for</param>
        /// <param name="connectionId">Unique accross the system identifier of a client connection</param>
        /// <returns>Detail infromation of subscriptions for the given object</returns>
        IEnumerable<ConcurrencyTrackingSessionItem> Unsubscribe(Guid userId, string userName, Guid objectId, string connectionId);

        /// <summary>
        /// Unsubscribes all subscribers filed by the specified connection.
        /// Should be called when a connected client is disconnected so its subscribtions are not kept when the connection is lost.
        /// </summary>
        /// <param name="connectionId">Object id</param>
        /// <param name="userName">User name</param>
        /// <returns>All subscribers unsubscribed by the method call</returns>
        IEnumerable<ConcurrencyTrackingSessionItem> Unsubscribe(string connectionId, out string userName);

        /// <summary>
        /// Triggers an object change notification. Used by managers who (partially) update objects behind user's back.
        /// </summary>
        /// <param name="objectId">Data object</param>
        /// <param name="concurrencyParticipant">Concurrency participant</param>
        void FireNotifyObjectChanged(Guid objectId, IConcurrencyParticipant concurrencyParticipant);

        /// <summary>
        /// Triggers an object change notification. Used by managers who deletes objects behind user's back.
        /// </summary>
        /// <param name="objectIds">Data objects</param>
        /// <param name="concurrencyParticipant">Concurrency participant</param>
        void FireNotifyObjectsDeleted(Guid[] objectIds, IConcurrencyParticipant concurrencyParticipant);

        /// <summary>
        /// Raised when subscriptions exist for an object.
        /// </summary>
        event EventHandler<ConcurrencyTrackingNotificationSubscriptionEventArgs> NotifySubscriptionsExist;

        /// <summary>
        /// Triggers a notification that subscriptions exist for an object.
        /// </summary>
        /// <param name="objectId">Data object id</param>
        /// <param name="ownerNames">Names of the owners</param>
        void FireNotifySubscriptionsExist(Guid objectId, string[] ownerNames);

        /// <summary>
        /// Returns clients by filter
        /// </summary>
        /// <param name="filter">Filter by Client Id</param>
        /// <returns>List of client keys and their details</returns>
        IDictionary<Guid, ConcurrencyTrackingSessionItem[]> GetClientsByFilter(Func<Guid, bool> filter);
    }
}
