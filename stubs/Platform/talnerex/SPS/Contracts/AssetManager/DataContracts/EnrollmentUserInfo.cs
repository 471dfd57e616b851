// Stand-in for the application platform: the user to enrol in mobile device management.
using System;

namespace talnerex.SPS.Contracts.AssetManager.DataContracts
{
    public class EnrollmentUserInfo
    {
        public Guid DeviceConfigurationGroupId { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmailAddress { get; set; }
        public string PhoneNumber { get; set; }
        public EnrollmentMessageType MessageType { get; set; }
        public EnrollmentUserAuthenticationType Authentication { get; set; }
    }
}
