/*
 * Read-only checks of the store catalogue seeded by Part013Fixture: the device, software, settings
 * and group services each return the seeded rows.
 */
using System.Linq;
using Valnonex.UEMConsole.BizLogic.Services.ServiceStore;
using Valnonex.UEMConsole.Contracts.Services.ServiceStore;
using Xunit;

namespace Valnonex.Tests.Part013
{
    public class CatalogTests : Part013Fixture
    {
        [Fact]
        public void Devices_GetAllReadsTheSeededDevices()
        {
            var devices = new ServiceStoreDeviceService(Container).GetAll().ToList();
            // Four seeded devices; D1 carries its principal user, its organizational unit and
            // client id 1001.
            Assert.Equal(4, devices.Count);
            var pc = devices.Single(d => d.ObjectID == D1);
            Assert.Equal("Smith, Anna", pc.PrincipalUserName);
            Assert.Equal("Sales", pc.OrganizationalUnitName);
            Assert.Equal(1001, pc.EmpirumClientId);
        }

        [Fact]
        public void Devices_MergedDevicesKeepTheNewestRecordsIds()
        {
            // Devices sharing a serial number are merged, and the merged entry keeps the id of the
            // newest record: D1 for SN1, D3 for SN3.
            var merged = new ServiceStoreDeviceService(Container).GetMerged(null).ToList();
            Assert.Equal(D1, merged.Single(d => d.SerialNumber == "SN1").ObjectID);
            Assert.Equal(D3, merged.Single(d => d.SerialNumber == "SN3").ObjectID);
        }

        [Fact]
        public void Software_GetAllReadsPackageIds()
        {
            var software = new ServiceStoreSoftwareService(Container).GetAll().ToList();
            Assert.Equal(2, software.Count);
            // The store maps each software object to its package's server id.
            Assert.Equal("e5000000-0000-4000-8000-000000000001", software.Single(s => s.ObjectID == S1).EmpirumObjectId.ToString());
        }

        [Fact]
        public void Settings_GetReadsTheSettingsRow()
        {
            var settings = new ServiceStoreUEMSettingsService(Container.Get<Valnonex.Persistence.Contracts.IDbProvider>()).Get();
            Assert.Equal("127.0.0.1", settings.EmpirumSettings.IP);
            // The seeded row holds the server address and its time zone id.
            Assert.Equal("Etc/GMT-1", settings.EmpirumSettings.EmpirumServerTimeZoneId);
        }

        [Fact]
        public void Groups_GetAllReadsBothGroups()
        {
            var groups = new ServiceStoreAssignmentGroupService(Container).GetAll().ToList();
            // Both seeded groups, G1 and G2.
            Assert.Equal(2, groups.Count);
        }
    }
}
