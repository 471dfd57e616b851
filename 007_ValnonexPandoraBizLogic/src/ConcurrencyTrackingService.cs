/*
 * Records which connections are viewing which objects, so that change and deletion events can
 * carry the sessions viewing an object. _clients maps an object id to its set of session items,
 * and _connections records the object each connection last subscribed to. Every read or write of
 * the two caches here happens under _locker. Subscribe and both Unsubscribe overloads keep the two
 * caches in step and return a copy of the object's remaining sessions. The Fire methods take a
 * locked snapshot of the sessions and raise the matching event outside the lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Common;
using Valnonex.Common.Collections;
using Valnonex.Common.Dictionaries;
using Valnonex.Pandora.Contracts;

namespace Valnonex.Pandora.BizLogic
{
    public sealed class ConcurrencyTrackingService : IConcurrencyTrackingService
    {
        /// <summary>
        /// An object's entry is removed when its last session leaves, so an entry normally holds at
        /// least one session.
        /// </summary>
        private readonly ICollectionCache<Guid, ICollection<ConcurrencyTrackingSessionItem>> _clients;
        private readonly CacheObservableDictionary<string, ConnectionCacheEntry>             _connections;
        /// <summary>
        /// Guards both caches and the HashSets stored in _clients, which are not thread-safe on
        /// their own.
        /// </summary>
        private readonly object                                                              _locker = new object();

        #region ctor

        public ConcurrencyTrackingService(ICacheProvider cacheProvider)
        {
            _clients     = cacheProvider.Create<Guid, ICollection<ConcurrencyTrackingSessionItem>>("ConcurrencyTrackingService_Clients");
            _connections = cacheProvider.CreateDictionary<string, ConnectionCacheEntry>("ConcurrencyTrackingService_Connections");
        }

        #endregion

        #region CLR events

        public event EventHandler<ConcurrencyTrackingNotificationEventArgs>              NotifyObjectChanged;
        public event EventHandler<ConcurrencyTrackingNotificationEventArgs>              NotifyObjectDeleted;
        public event EventHandler<ConcurrencyTrackingNotificationSubscriptionEventArgs>  NotifySubscriptionsExist;
        
        #endregion

        public IEnumerable<ConcurrencyTrackingSessionItem> Subscribe(Guid userId, string userName, Guid objectId, string connectionId)
        {
            lock (_locker)
            {
                // A connection is mapped to one object only; subscribing to another object
                // overwrites the mapping, while the session for the old object stays in _clients.
                _connections[connectionId] = new ConnectionCacheEntry
                {
                    ObjectId = objectId
                };
                var newClient = new ConcurrencyTrackingSessionItem(userId, userName, connectionId);

                ICollection<ConcurrencyTrackingSessionItem> clients;
                if (_clients.TryGetEntry(objectId, out clients))
                {
                    // A new item instance is built on every call, so spotting a duplicate relies
                    // on the session item type's own equality.
                    if (!clients.Contains(newClient))
                        clients.Add(newClient);
                }
                else
                {
                    clients = new HashSet<ConcurrencyTrackingSessionItem> {newClient};
                    _clients.AddEntry(objectId, clients);
                }
                // A copy is returned so callers can enumerate it after the lock is released, while
                // other threads change the set.
                return new List<ConcurrencyTrackingSessionItem>(clients);
            }
        }
    
        public IEnumerable<ConcurrencyTrackingSessionItem> Unsubscribe(Guid userId, string userName, Guid objectId, string connectionId)
        {
            lock (_locker)
            {
                ConnectionCacheEntry entry;
                // The connection mapping is dropped only if it still points at this object, so
                // unsubscribing from an older object keeps the connection's current subscription.
                if (_connections.TryGetValue(connectionId, out entry) && entry.ObjectId == objectId)
                    _connections.TryRemove(connectionId, out entry);

                var disconnectedClient = new ConcurrencyTrackingSessionItem(userId, userName, connectionId);
                ICollection<ConcurrencyTrackingSessionItem> clients;
                if (_clients.TryGetEntry(objectId, out clients) && clients.Contains(disconnectedClient))
                {
                    clients.Remove(disconnectedClient);
                    // Removing the last session removes the object's entry too.
                    if (clients.Count == 0)
                        _clients.RemoveEntry(objectId);
                }

                // An empty list is returned when no session set was found.
                return clients == null ? new List<ConcurrencyTrackingSessionItem>() : new List<ConcurrencyTrackingSessionItem>(clients);
            }
        }

        /// <summary>
        /// Called when user's session expires and the client somehow loses it's connection without invoking Unsubscribe directly
        /// </summary>
        /// <param name="connectionId">Provide a connection id of a connection to be removed from tracking service</param>
        /// <param name="userName">Returns used name which was unsubscribed from the tracking service</param>
        public IEnumerable<ConcurrencyTrackingSessionItem> Unsubscribe(string connectionId, out string userName)
        {
            lock (_locker)
            {
                userName = null;
                // Every object's sessions of this connection are removed, not only its latest object's.
                foreach (var cacheItem in _clients.All)
                {
                    // ToArray copies the matches first, so removing from the set does not break
                    // the enumeration; userName ends as the name of the last session removed.
                    foreach (var session in cacheItem.Value.Where(x => x.ConnectionId == connectionId).ToArray())
                    {
                        userName = session.UserName;
                        cacheItem.Value.Remove(session);
                        // Keys from _clients.All come back as strings, so they are parsed to Guids
                        // before the entry is removed.
                        if (cacheItem.Value.Count == 0 && Guid.TryParse(cacheItem.Key, out Guid objectId))
                            _clients.RemoveEntry(objectId);
                    }
                }
                ConnectionCacheEntry entry;
                // After the sweep above, this connection's sessions are normally gone already;
                // this block removes the connection mapping and returns what remains for the
                // object it last subscribed to.
                if (_connections.TryGetValue(connectionId, out entry))
                {
                    _connections.TryRemove(connectionId, out var connectionCacheEntry);

                    ICollection<ConcurrencyTrackingSessionItem> clients;
                    
                    if (_clients.TryGetEntry(entry.ObjectId, out clients))
                    {
                        foreach (var session in clients.Where(x => x.ConnectionId == connectionId).ToArray())
                        {
                            userName = session.UserName;
                            clients.Remove(session);
                            if (clients.Count == 0)
                                _clients.RemoveEntry(entry.ObjectId);
                        }
                        return new List<ConcurrencyTrackingSessionItem>(clients);
                    }
                }
                // Reached when the connection has no mapping or its object has no entry left.
                return new List<ConcurrencyTrackingSessionItem>();
            }
        }

        /// <summary>
        /// Value kept per connection in _connections.
        /// </summary>
        private class ConnectionCacheEntry
        {
            public Guid ObjectId { get; set; }
        }

        public void FireNotifyObjectChanged(Guid objectId, IConcurrencyParticipant concurrencyParticipant)
        {
            Guard.NullArgument(concurrencyParticipant, nameof(concurrencyParticipant));
            // GetClients returns a copy taken under the lock, so event handlers run without
            // holding _locker; an object without sessions raises no event.
            var clients = GetClients(objectId);
            if (clients != null)
            {
                NotifyObjectChanged?.Invoke(this, new ConcurrencyTrackingNotificationEventArgs(clients, objectId, concurrencyParticipant.ParticipantId, concurrencyParticipant.ParticipantName));
            }
        }
        
        public void FireNotifyObjectsDeleted(Guid[] objectIds, IConcurrencyParticipant concurrencyParticipant)
        {
            Guard.NullArgument(concurrencyParticipant, nameof(concurrencyParticipant));
            // Null means none of the ids has sessions; otherwise one NotifyObjectDeleted is raised
            // for each object that has sessions, and the others are skipped.
            var clients = GetClients(objectIds);
            if (clients == null)
                return; 
            foreach (var kvp in clients)
            {
                NotifyObjectDeleted?.Invoke(this, new ConcurrencyTrackingNotificationEventArgs(kvp.Value, kvp.Key, concurrencyParticipant.ParticipantId, concurrencyParticipant.ParticipantName));
            }
        }

        public void FireNotifySubscriptionsExist(Guid objectId, string[] ownerNames)
        {
            Guard.NullArgument(ownerNames, nameof(ownerNames));
            // A snapshot is taken first and the event raised after; nothing is raised for an
            // object without sessions.
            var clients = GetClients(objectId);
            if (clients != null)
            {
                NotifySubscriptionsExist?.Invoke(this, new ConcurrencyTrackingNotificationSubscriptionEventArgs(clients, objectId, ownerNames));
            }
        }

        /// <summary>
        /// Returns null rather than an empty list when the object has no entry, and the Fire
        /// methods use that to skip the event.
        /// </summary>
        private ICollection<ConcurrencyTrackingSessionItem> GetClients(Guid objectId)
        {
            List<ConcurrencyTrackingSessionItem> clients = null;
            lock (_locker)
            {
                ICollection<ConcurrencyTrackingSessionItem> col;
                if (_clients.TryGetEntry(objectId, out col))
                {
                    clients = col.ToList();
                }
            }
            return clients;
        }
        private IDictionary<Guid, ConcurrencyTrackingSessionItem[]> GetClients(IEnumerable<Guid> objectIds)
        {
            var result = new Dictionary<Guid, ConcurrencyTrackingSessionItem[]>();
            lock (_locker)
            {
                foreach (var objectId in objectIds)
                {
                    ICollection<ConcurrencyTrackingSessionItem> col;
                    if (_clients.TryGetEntry(objectId, out col))
                    {
                        result.Add(objectId, col.ToArray());
                    }
                }
            }
            // Null instead of an empty dictionary when none of the ids is tracked.
            return result.Count > 0 ? result : null;
        }
        public IDictionary<Guid, ConcurrencyTrackingSessionItem[]> GetClientsByFilter(Func<Guid, bool> filter)
        {
            var result = new Dictionary<Guid, ConcurrencyTrackingSessionItem[]>();
            lock (_locker)
            {
                // filter is invoked while _locker is held, once for each tracked object whose key
                // parses as a Guid.
                foreach (var cacheItem in _clients.All)
                {
                    if (Guid.TryParse(cacheItem.Key, out Guid objectId) && filter(objectId))
                        result.Add(objectId, cacheItem.Value.ToArray());
                }
            }
            // Unlike GetClients, this never returns null: an empty dictionary comes back when
            // nothing matches.
            return result.Count > 0 ? result : new Dictionary<Guid, ConcurrencyTrackingSessionItem[]>();
        }
    }
}
