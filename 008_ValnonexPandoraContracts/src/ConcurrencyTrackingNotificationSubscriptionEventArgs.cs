/*
 * Event data listing the sessions to notify about an object together with an array of owner names,
 * fixed at construction.
 */
using System;
using System.Collections.Generic;
using Valnonex.Common;

namespace Valnonex.Pandora.Contracts
{
	public class ConcurrencyTrackingNotificationSubscriptionEventArgs: EventArgs
	{
		public IEnumerable<ConcurrencyTrackingSessionItem> Clients { get; }

		public Guid ObjectId { get; }

		public string[] OwnerNames { get; }

		public ConcurrencyTrackingNotificationSubscriptionEventArgs(
            IEnumerable<ConcurrencyTrackingSessionItem> clients, Guid objectId,
			string[] ownerNames)
		{
			Clients = Guard.NullArgument(clients, nameof(clients));
			ObjectId = objectId;
			// Unlike clients, stored without a guard; the caller's array reference is kept, not
			// copied.
			OwnerNames = ownerNames;
		}
	}

}
