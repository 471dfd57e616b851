// Stand-in for the application platform: the identity of a signed-in platform user.
using System;
using System.Security.Principal;
using System.Threading;

namespace talnerex.SPS.Security
{
    public class SpsIdentity : IIdentity
    {
        public SpsIdentity(string name, Guid userObjectId, Guid userFragmentId, Guid accountObjectId, Guid accountFragmentId)
        {
            Name = name;
            UserObjectID = userObjectId;
            UserFragmentID = userFragmentId;
            AccountObjectID = accountObjectId;
            AccountFragmentID = accountFragmentId;
        }

        /// <summary>The identity of the thread's principal, or null.</summary>
        public static SpsIdentity Current => SpsPrincipal.Current?.Identity;

        public string Name { get; }
        public Guid UserObjectID { get; }
        public Guid UserFragmentID { get; }
        public Guid AccountObjectID { get; }
        public Guid AccountFragmentID { get; }
        public string AuthenticationType => "SPS";
        public bool IsAuthenticated => true;
        /// <summary>True for the maker's own service accounts (none here).</summary>
        public bool IsM42User { get; set; }
    }
}
