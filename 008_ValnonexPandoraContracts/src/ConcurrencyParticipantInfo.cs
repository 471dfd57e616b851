/*
 * Immutable participant identity: id and name are fixed by the constructor and have no setters.
 */
using System;

namespace Valnonex.Pandora.Contracts
{
	public class ConcurrencyParticipantInfo : IConcurrencyParticipant
	{
		public ConcurrencyParticipantInfo(Guid id, string name)
		{
			ParticipantId = id;
			ParticipantName = name;
		}

		public Guid ParticipantId { get; }

		public string ParticipantName { get; }
	}
}
