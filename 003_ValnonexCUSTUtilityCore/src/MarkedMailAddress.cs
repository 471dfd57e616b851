namespace Valnonex.CUSTUtility.Core
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    [DataContract]
    public class MarkedMailAddress
    {
        /// <summary>
        /// User, Host and Address are set on their own; nothing here keeps them consistent.
        /// </summary>
        public string DisplayName { get; set; }

        public string User { get; set; }

        public string Host { get; set; }

        public string Address { get; set; }

        public bool Blacklisted { get; set; }
    }
}
