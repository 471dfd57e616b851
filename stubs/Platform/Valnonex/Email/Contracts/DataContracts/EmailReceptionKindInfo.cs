// Stand-in for the application platform.
using System;

namespace Valnonex.Email.Contracts.DataContracts
{
    /// <summary>Recipients of one reception kind (To, CC, BCC): ids by kind and free e-mail addresses.</summary>
    public class EmailReceptionKindInfo
    {
        public Guid[] Users { get; set; } = Array.Empty<Guid>();
        public Guid[] Roles { get; set; } = Array.Empty<Guid>();
        public Guid[] BusinessContacts { get; set; } = Array.Empty<Guid>();
        public Guid[] BusinessPartners { get; set; } = Array.Empty<Guid>();
        public string Emails { get; set; }
    }
}
