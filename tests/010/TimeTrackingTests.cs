using System;
using System.Linq;
using Valnonex.Contracts.ServiceManagement.ServiceContracts;
using Xunit;

namespace Valnonex.Tests.Part010
{
    /// <summary>The personal time tracking report.</summary>
    public class TimeTrackingTests : Part010Fixture
    {
        [Fact]
        public void PersonalReportNamesTheRecordAndItsActivity()
        {
            var record = Service<ITimeTrackingService>().CollectTimeReportedByUser(User).Single();

            Assert.Equal(new Guid("10000000-0000-4000-8f31-000000000001"), record.ID);
            // the object is the incident the record belongs to, not the record's own ID
            Assert.Equal(Incident, record.ObjectId);
            Assert.Equal("Identify resolutions", record.ActivityType);
            Assert.Equal("I-1: Mail server down", record.Details);
            Assert.Equal(30.5f, record.Minutes);
        }
    }
}
