/*
 * Serializable supported culture: a Guid id, a numeric LCID, a name, an image string, a default
 * flag, the two-letter ISO name and a culture string.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    /// <summary>
    /// A culture the system supports.
    /// </summary>
    [DataContract]
    public class SupportedCultureInfo
    {
        [DataMember]
        public Guid Id { get; set; }

        /// <summary>
        /// An int, the same type as ResourceLocalization.Culture.
        /// </summary>
        [DataMember]
        public int LCID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Image { get; set; }

        [DataMember]
        public bool IsDefault { get; set; }

        [DataMember]
        public string TwoLetterISOName { get; set; }

        [DataMember]
        public string CultureString { get; set; }
    }
}
