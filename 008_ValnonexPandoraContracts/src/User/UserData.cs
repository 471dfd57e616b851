/*
 * Holds a user's identity, org unit, location, admin flag, status, role names and application ids,
 * and implements IUserOwnership.
 */
using Valnonex.Contracts.Common.Security;
using System;

namespace Valnonex.Pandora.Contracts.User
{
    public class UserData : IUserOwnership
    {
        public Guid UserId { get; set; }
        public DateTime CreatedDate { get; set; }
        public Guid OrgUnit { get; set; }
        public Guid Location { get; set; }
        public bool IsAdmin { get; set; }
        public string UserName { get; set; }
        public string UserTypeTitle { get; set; }
        public int Status { get; set; }
        public string StatusTitle { get; set; }
        public string EmploymentTypeTitle { get; set; }
        /// <summary>
        /// Roles and Applications start as empty arrays and UserType as Unknown, so a new instance
        /// has no null collections.
        /// </summary>
        public string[] Roles { get; set; } = Array.Empty<string>();
        public Guid[] Applications { get; set; } = Array.Empty<Guid>();
        public bool IsNewLook { get; set; }
        public UserType UserType { get; set; } = UserType.Unknown;
    }
}
