/*
 * Serializable change stamp: a user Guid, a DateTime and the user's name as a string; Date is
 * non-nullable, so unset means MinValue.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    /// <summary>
    /// Who changed something and when.
    /// </summary>
    [DataContract]
    public class ChangeInfo
    {
        [DataMember]
        public Guid UserId { get; set; }

        [DataMember]
        public DateTime Date { get; set; }

        [DataMember]
        public string User { get; set; }
    }
}
