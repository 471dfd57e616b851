/*
 * Plain mutable holder for a ticket's kind, type and object ids, and number, exposed through
 * ITicketingInfo.
 */
using System;
using Valnonex.Contracts.Platform;

namespace Valnonex.CUSTUtility.Core.Ticketing
{
	public class TicketingInfo : ITicketingInfo
	{
		public virtual TicketingKind Kind { get; set; }
		public virtual Guid TypeId { get; set; }
		public virtual Guid ObjectId { get; set; }
		public virtual string TicketNumber { get; set; }
	}
}
