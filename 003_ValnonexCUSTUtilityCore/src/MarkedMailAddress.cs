/*
 * Holds one mail address as display name, user, host and full address, plus a flag, serializable
 * by both binary and data-contract serializers.
 */
namespace Valnonex.CUSTUtility.Core
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    [DataContract]
    public class MarkedMailAddress
    {
        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public string User { get; set; }

        [DataMember]
        public string Host { get; set; }

        /// <summary>
        /// Nothing here keeps Address in step with User and Host, since each property is set on its
        /// own.
        /// </summary>
        [DataMember]
        public string Address { get; set; }

        [DataMember]
        public bool Blacklisted { get; set; }
    }
}
