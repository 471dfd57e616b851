/*
 * Serializable image entry with a name and two URLs held as strings, one relative and one for
 * download.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    [DataContract]
    public class ImageInfo
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string RelativeUrl { get; set; }

        [DataMember]
        public string DownloadUrl { get; set; }
    }
}
