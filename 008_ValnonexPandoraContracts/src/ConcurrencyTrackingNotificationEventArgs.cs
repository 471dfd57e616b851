/*
 * Event data naming the sessions to notify about a user acting on an object; all values are fixed
 * at construction.
 */
using System;
using System.Collections.Generic;
using Valnonex.Common;

namespace Valnonex.Pandora.Contracts
{
	public class ConcurrencyTrackingNotificationEventArgs: EventArgs
	{
		public IEnumerable<ConcurrencyTrackingSessionItem> Clients { get; }

		public Guid ObjectId { get; }

		public Guid UserId { get; }

		public string UserName { get; }

		public ConcurrencyTrackingNotificationEventArgs(
            IEnumerable<ConcurrencyTrackingSessionItem> clients, Guid objectId,
			Guid userId, string userName)
		{
			// Clients and userName pass through Guard.NullArgument, while the two ids are stored
			// as given.
			Clients = Guard.NullArgument(clients, nameof(clients));
			ObjectId = objectId;
			UserId = userId;
			UserName = Guard.NullArgument(userName, nameof(userName));
		}
	}

}
