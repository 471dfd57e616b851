/*
 * Exercises the mobile service's enrolment registration and its location-based connection setup
 * against the database that the fixture seeds. Registration and import-gateway calls are expected
 * to pass validation and then fail only where the service proxy is built or called.
 * AssertStoppedAtProxy checks this by exception type and by finding the proxy class name in the
 * stack trace. The location tests read a row through LocationRow and turn it into connection
 * settings. They check that the stored version selects the gateway implementation, and that
 * protocol and port come out as expected.
 */
using System;
using System.Linq;
using talnerex.SPS.Contracts.AssetManager.DataContracts;
using Valnonex.MobileManagement.BizLogic.Api;
using Valnonex.MobileManagement.BizLogic.Configuration;
using Xunit;
using BizConstants = Valnonex.MobileManagement.BizLogic.Constants;

namespace Valnonex.Tests.Part006
{
    public class EnrollmentAndImportTests : Part006Fixture
    {
        /// <summary>
        /// Builds a registration request with fixed user data and e-mail delivery, for the given
        /// configuration group. Only the group varies between tests, so each refusal in the
        /// validation test is caused by the group alone.
        /// </summary>
        private static EnrollmentUserInfo User(Guid group) => new EnrollmentUserInfo
        {
            DeviceConfigurationGroupId = group, Username = "jdoe", FirstName = "John", LastName = "Doe",
            EmailAddress = "jdoe@example.org", MessageType = EnrollmentMessageType.Email, Authentication = EnrollmentUserAuthenticationType.AD,
        };

        // group G1 has an activation code and the 5.17 location L1: the enrolment goes up to the proxy
        [Fact]
        public void RegisterEnrollmentUser_reaches_the_enrollment_service_proxy()
        {
            // Record.Exception captures the failure instead of ending the test, so the helper can
            // check where the call stopped.
            var ex = Record.Exception(() => Service.RegisterEnrollmentUser(User(G1)));
            AssertStoppedAtProxy(ex, "MobileEnrollmentService");
        }

        [Fact]
        public void RegisterEnrollmentUser_needs_a_bound_group_with_an_activation_code()
        {
            // The inputs run from emptiest to most complete. A null request and an empty group id
            // throw ArgumentNullException. A group id absent from the seed throws
            // ArgumentException. G3 is refused with "Unbound group" in the message. G2 passes that
            // check but throws InvalidOperationException, with the group name "Sales tablets" in
            // the message.
            Assert.Throws<ArgumentNullException>(() => Service.RegisterEnrollmentUser(null));
            Assert.Throws<ArgumentNullException>(() => Service.RegisterEnrollmentUser(User(Guid.Empty)));
            Assert.Throws<ArgumentException>(() => Service.RegisterEnrollmentUser(User(Guid.NewGuid())));
            Assert.Contains("Unbound group", Assert.Throws<ArgumentException>(() => Service.RegisterEnrollmentUser(User(G3))).Message);
            Assert.Contains("Sales tablets", Assert.Throws<InvalidOperationException>(() => Service.RegisterEnrollmentUser(User(G2))).Message);
        }

        [Fact]
        public void Import_gateway_follows_the_location_version_and_reaches_the_location_group_proxy()
        {
            ServiceConnectionInfo v517 = MDMSiteConfig.GetServiceConnectionFromLocationFragment(LocationRow(L1));
            ServiceConnectionInfo v61 = MDMSiteConfig.GetServiceConnectionFromLocationFragment(LocationRow(L2));

            // The 5.17 settings yield the gateway type from the Api namespace, and the 6.1
            // settings in the next block yield the V_6_1 type. Both gateways are disposable, and
            // the using blocks release them even when an assertion fails.
            using (ILocationGroupMobileDevices gateway = LocationGroupImportGatewayFactory.GetLocationGroupImportGateway(v517))
            {
                Assert.IsType<LocationGroupMobileDevices>(gateway);
                AssertStoppedAtProxy(Record.Exception(() => gateway.GetDevices()), "Api.MobileLocationGroupService");
            }
            using (ILocationGroupMobileDevices gateway = LocationGroupImportGatewayFactory.GetLocationGroupImportGateway(v61))
            {
                Assert.IsType<Valnonex.MobileManagement.BizLogic.Api.V_6_1.LocationGroupMobileDevices>(gateway);
                AssertStoppedAtProxy(Record.Exception(() => gateway.GetLocationGroups()), "V_6_1.MobileLocationGroupService");
            }
            // A default ServiceConnectionInfo gives the factory nothing to choose from, so it
            // throws. Assert.Throws<Exception> requires exactly System.Exception here, not a
            // subclass.
            Assert.Throws<Exception>(() => LocationGroupImportGatewayFactory.GetLocationGroupImportGateway(new ServiceConnectionInfo()));
        }

        [Fact]
        public void LoadConfiguration_reads_the_location_with_its_connection_settings()
        {
            // LoadConfiguration gets the raw row and null for its second argument. The assertions
            // below show what it maps from that row alone.
            var config = new MDMSiteConfig();
            config.LoadConfiguration(LocationRow(L1), null);

            Assert.Equal(L1, config.Id);
            Assert.Equal("Sales MDM", config.Name);
            Assert.Equal("LocationPrefix: Sales MDM", config.Description);
            Assert.Equal(Id("8b09", 1), config.ImportDeviceDefaultOU);
            Assert.Equal("Directory", config.Authentication);
            Assert.Equal("false", config.PartialImport);
            Assert.Equal(BizConstants.AirWatchVersion.AirWatch_5_17, config.Version);
            // the two version enums carry the same numbers
            Assert.Equal((int)config.Version, (int)config.ServiceConnectionSettings.Version);

            ServiceConnectionInfo s = config.ServiceConnectionSettings;
            // Comparing one tuple checks the five connection fields together and shows every
            // differing value in a single failure message.
            Assert.Equal(("127.0.0.1", 18406, TransportProtocols.Http, "mdmapi", "Sales"), (s.Host, s.Port, s.Protocol, s.UserAccount, s.LocationGroupName));
            Assert.Equal("0f1e2d3c4b5a69788796a5b4c3d2e1f001122334", s.CertificateThumbprint);
            // For L1 the blacklist exists but is empty, unlike L2 in the next test.
            Assert.Empty(s.Settings.DevicePlatformBlackList);
        }

        [Fact]
        public void Location_settings_of_a_6_1_location_carry_HTTPS_and_the_platform_blacklist()
        {
            ServiceConnectionInfo s = MDMSiteConfig.GetServiceConnectionFromLocationFragment(LocationRow(L2));
            Assert.Equal(TransportProtocols.Https, s.Protocol);
            Assert.Equal(AirWatchVersion.AirWatch_6_1, s.Version);
            Assert.Equal("Field MDM", s.LocationName);
            // The list is sorted before comparing, so the test does not depend on the order in
            // which the blacklist is stored.
            Assert.Equal(new[] { "BlackBerry", "WinMobile" }, s.Settings.DevicePlatformBlackList.OrderBy(n => n));
        }

        [Fact]
        public void Port_defaults_by_protocol_when_unset()
        {
            // An unset port resolves from the protocol on read. A port of -1 with the default
            // protocol reads back as 80, and Https with no port set reads back as 443.
            Assert.Equal(80, new ServiceConnectionInfo { Port = -1 }.Port);
            Assert.Equal(443, new ServiceConnectionInfo { Protocol = TransportProtocols.Https }.Port);
        }
    }
}
