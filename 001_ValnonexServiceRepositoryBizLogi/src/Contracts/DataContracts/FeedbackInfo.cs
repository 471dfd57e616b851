/*
 * Serializable user feedback: an int rating, description and context text, and a screenshot and a
 * log file as raw byte arrays that stay null unless set.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    [DataContract]
    public class FeedbackInfo
    {
        [DataMember]
        public int Rating { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string Context { get; set; }

        [DataMember]
        public byte[] Screenshot { get; set; }

        [DataMember]
        public byte[] LogFile { get; set; }
    }
}
