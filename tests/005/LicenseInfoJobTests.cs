/*
 * Checks three things the license-info data service exposes against the seeded database. The
 * monitor statistics count recalculation items as queued, running or completed. A validation
 * result turns into a short status word. Setting a license model and transferring licenses are
 * each handed to the license engine, which shows up as one recorded step per call.
 */
using System;
using Valnonex.Contracts.LicenseManagement.DataContracts;
using Valnonex.LicenseManager.BizLogic.Services;
using Xunit;

namespace Valnonex.Tests.Part005
{
    public class LicenseInfoJobTests : Part005Fixture
    {
        [Fact]
        public void MonitorStatisticsCountTheRecalculationQueue()
        {
            MonitorStatistics statistics = new LCMLicenseInfoDataService().GetLCMMonitorStatistics();

            // The counts come from the tests/005 seed data that the fixture loads: two queued, one
            // running and none completed.
            Assert.Equal(2, statistics.QueuedItemsCount);
            Assert.Equal(1, statistics.RunningItemsCount);
            Assert.Equal(0, statistics.CompletedItemsCount);
        }

        [Fact]
        public void ValidationStateNamesTheOutcome()
        {
            var service = new LCMLicenseInfoDataService();

            // The cast is needed because ValidationState takes the numeric value of the enum, not
            // the enum itself.
            Assert.Equal("Ok", service.ValidationState((int)LicenseValidationResult.Valid));
            Assert.Equal("Failed", service.ValidationState((int)LicenseValidationResult.InvalidFromUpgrade));
        }

        [Fact]
        public void LicenseModelAndTransferAreHandedToTheEngine()
        {
            var service = new LCMLicenseInfoDataService();
            Guid[] licenses = { Guid.NewGuid() };

            service.SetLicenseModel(licenses, Guid.NewGuid());
            service.TransferLicenses(new TransferLicenseParameters { LicenseObjIds = licenses, ParentLicenses = new Guid[0], LicensePool = Guid.NewGuid() });

            // The steps appear in call order, and each carries (1), which matches the one-element
            // license array passed to both calls.
            Assert.Equal(new[] { "LicenseManager.SetLicenseModel(1)", "LicenseManager.TransferLicenses(1)" }, Steps);
        }
    }
}
