// Stand-in for the application platform: contact details of a user (SPSUserClassBase).
using System;

namespace talnerex.ServiceManager.Common
{
    public class UserDetailsInfo
    {
        public Guid Id { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
    }
}
