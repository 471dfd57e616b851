/*
 * Tests the communication, announcement, rating and feedback services against the fixture's
 * records. Feedback is switched off by the FeedbackEnabled setting passed to the base constructor.
 */
using System;
using System.Linq;
using Valnonex.ServiceManager.BizLogic.Services;
using Valnonex.ServiceManager.Contracts.DataContracts;
using Xunit;

namespace Valnonex.Tests.Part010
{
    /// <summary>Service communications of incidents, announcement copies, ratings and feedback.</summary>
    public class CommunicationTests : Part010Fixture
    {
        public CommunicationTests() : base(new System.Collections.Generic.Dictionary<string, string> { ["FeedbackEnabled"] = "false" })
        {
        }

        [Fact]
        public void CommunicationListOfAVisibleIncident()
        {
            var info = Service<ActivityCommunicationService>().GetCommunicationList(Incident);

            Assert.Equal("Mail outage", info.Title);
            Assert.Equal(CommunicationUpdateStatus.Yellow, info.Details.Single().Status);
        }

        [Fact]
        public void CommunicationsGoOnlyToIncidentsAndChanges()
        {
            var service = Service<ActivityCommunicationService>();
            // Problem1 is neither an incident nor a change, so the add is refused.
            Assert.Throws<NotSupportedException>(() => service.AddCommunication(Problem1, new CommunicationInfoRequest { Message = "x" }));
        }

        [Fact]
        public void CopyKeepsTheIdentityOnTheCopyAndTheActivitiesOnTheSource()
        {
            Service<AnnouncementService>().Copy(Announcement);

            // One announcement becomes two base rows.
            Assert.Equal(2L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM SVMAnnouncementClassBase")));
            // the activities stay with the source; both keep the role
            Assert.Equal(1L, Convert.ToInt64(Scalar($"SELECT COUNT(*) FROM SVMAnnouncementClassBase_Activities WHERE Activities = (SELECT ID FROM SVMAnnouncementClassBase WHERE [Expression-ObjectID] = '{Announcement}')")));
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM SVMAnnouncementClassBase_Activities")));
            Assert.Equal(2L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM SVMAnnouncementClassBase_Roles")));
            // The copy keeps the source's ObjectID but gets its own Expression-ObjectID, so
            // exactly one row matches this query.
            Assert.Equal(1L, Convert.ToInt64(Scalar($"SELECT COUNT(*) FROM SVMAnnouncementClassBase WHERE ObjectID = '{Announcement}' AND [Expression-ObjectID] <> '{Announcement}'")));
        }

        [Fact]
        public void RatingsAreAveragedAndChecked()
        {
            var ratings = Service<RatingService>();
            ratings.Rate("SPSActivityTypeIncident", Incident, 4, null);
            var summary = ratings.Rate("SPSActivityTypeIncident", Incident, 2, "slow");

            // The average spans both ratings: (4 + 2) / 2 = 3.0. The comment is optional.
            Assert.Equal(3.0, summary.Average);
            Assert.True(ratings.IsRated(Incident));
            Assert.False(ratings.IsRated(Problem1));
            // 6 lies outside the accepted range, so it throws rather than being clamped.
            Assert.Throws<ArgumentOutOfRangeException>(() => ratings.Rate("SPSActivityTypeIncident", Incident, 6, null));
        }

        [Fact]
        public void FeedbackIsRefusedWhileSwitchedOff()
        {
            var feedback = Service<FeedbackService>();
            Assert.False(feedback.Enabled());
            // Send is refused while Enabled() reports false.
            Assert.Throws<InvalidOperationException>(() => feedback.Send(new Valnonex.Contracts.ServiceManagement.DataContracts.FeedbackInfo { Description = "nice" }));
        }
    }
}
