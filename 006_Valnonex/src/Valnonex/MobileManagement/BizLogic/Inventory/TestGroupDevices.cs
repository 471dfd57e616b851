/*
 * Implements ILocationGroupMobileDevices with fixed in-memory data and no service call. GetDevices
 * yields a single hard-coded device, the other list methods return empty lists, and Dispose does
 * nothing. The class has only the implicit parameterless constructor, which is the form the
 * gateway factory uses when a type name is configured.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Valnonex.MobileManagement.BizLogic.Api.DataContracts;
using Valnonex.MobileManagement.BizLogic.Api;
using talnerex.SPS.Instrumentation;

namespace Valnonex.MobileManagement.BizLogic.Inventory
{
    public class TestGroupDevices : ILocationGroupMobileDevices
    {
        /// <summary>
        /// Each call builds a new list holding one device, so a caller may change the result
        /// without affecting later calls; LastPingDate is parsed with the current culture's rules.
        /// </summary>
        public IList<MobileDevice> GetDevices()
        {
            IList<MobileDevice> result = new List<MobileDevice>();
            result.Add(new MobileDevice()
            {
                    ActivationCode = "123",
                    AssetNumber = "AAA",
                    CategoryName = "111",
                    Description = "description",
                    DeviceTypeText = "te",
                    DeviceTypeValue = 1,
                    Id = 33,
                    IMEA = "1232435432",
                    IsComprised = false,
                    IsEnrolled = false,
                    LastPingDate = DateTime.Parse("2011/11/12 13:13:55"),
                    LocationFullPath = @"\dfsdf\sdfsdf\",
                    LocationGroupId = 11,
                    LocationGroupName = "name",
                    LocationName = "renvilio mdmdev",
                    ModelName = "aypod",
                    Name = "test item",
                    OEMInfo = "epple",
                    OperatingSystemVersion = "1.11",
                    OwnerEmailAddress = "owner@mail.example",
                    OwnerFirstName = "First",
                    OwnerLastName = "Last",
                    OwnershipAbbr = "my",
                    OwnerUserName = "testowner",
                    PasscodePresent = false,
                    PhoneNumber = "1112233",
                    PlatformName = "epple",
                    SerialNumber = "12323543t546",
            });
            return result;
        }

        /// <summary>
        /// Profiles, location groups and applications are always empty lists, so callers see no
        /// items rather than null.
        /// </summary>
        public IList<MobileConfigurationProfile> GetDeviceConfigurationProfiles() => new List<MobileConfigurationProfile>();
        public IList<MobileLocationGroup> GetLocationGroups() => new List<MobileLocationGroup>();
        public IList<MobileDeviceApplication> GetDeviceApplications() => new List<MobileDeviceApplication>();
        /// <summary>
        /// No connection is held, so there is nothing to release.
        /// </summary>
        public void Dispose() { }
    }
}
