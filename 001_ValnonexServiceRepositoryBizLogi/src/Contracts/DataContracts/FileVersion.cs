/*
 * Serializable pair of a file name and a change date; the date is a non-nullable DateTime.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    [DataContract]
    public class FileVersion
    {
        [DataMember]
        public string FileName { get; set; }

        [DataMember]
        public DateTime ChangeDate { get; set; }
    }
}
