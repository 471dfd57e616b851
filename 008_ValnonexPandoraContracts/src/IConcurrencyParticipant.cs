namespace Valnonex.Pandora.Contracts
{
    using System;

    /// <summary>
    /// Restricts the access to data objects by concurrently running processes
    /// </summary>
    public interface IConcurrencyParticipant
    {
        /// <summary>
        /// Gets participant id
        /// </summary>
        Guid ParticipantId { get; }

        /// <summary>
        /// Gets participant name
        /// </summary>
        string ParticipantName { get; }
    }
}
