/*
 * Drives the automatic time tracking service through a ticket preview and checks both the status
 * it keeps and the time it books. Each test first sets the status, either by a preview action or
 * directly, and then ends it by booking or stopping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Contracts.ServiceManagement.DataContracts;
using Valnonex.Contracts.ServiceManagement.ServiceContracts;
using Xunit;

namespace Valnonex.Tests.Part010
{
    /// <summary>A user's action tracked automatically (reading a ticket in the preview, then booking it).</summary>
    public class TrackedActionTests : Part010Fixture
    {
        /// <summary>
        /// These settings are merged over the fixture's own and turn time tracking on for one role,
        /// with threshold 30 and activity type 1 for reading ticket details; the booked row below
        /// is filtered by that type.
        /// </summary>
        public TrackedActionTests() : base(new Dictionary<string, string>
        {
            ["TimeTracking.Mode"] = "2",
            ["TimeTracking.EnabledForRoles"] = "b8f569f3-8ef5-e011-ace1-0021974c3aef",
            ["TimeTracking.Threshold"] = "30",
            ["TimeTracking.ReadingTicketDetailsActivityType"] = "1",
        })
        {
        }

        [Fact]
        public void APreviewIsTheStatusUntilItsTimeIsBooked()
        {
            var tracking = Service<IAutoTimeTrackingService>();
            // The preview item carries a Duration of 600, and it is later booked as 10 minutes.
            tracking.TrackUserAction(User, new TrackTimeUserAction
            {
                ID = Guid.NewGuid(), WidgetAction = TrackTimeWidgetActionTypes.NewTracking, WidgetType = TrackTimeWidgetTypes.ContentPreview,
                Items = new[] { new TrackTimeItemStatus { ObjectId = Incident, TypeName = "SPSActivityTypeIncident", Duration = 600 } }
            });
            // The status names the ticket by its number, I-1, and not by the incident's Guid.
            Assert.Equal("I-1", tracking.GetStatus(User).Single().TicketId);

            tracking.TrackUserAction(User, new TrackTimeUserAction { WidgetAction = TrackTimeWidgetActionTypes.StartTracking_Current });

            // Starting tracking of the current item books the preview and clears the status, so
            // GetStatus returns null.
            Assert.Null(tracking.GetStatus(User));
            Assert.Equal(10.0, Convert.ToDouble(Scalar($"SELECT Minutes FROM SPSActivityClassTimeTracking WHERE [Expression-ObjectID] = '{Incident}' AND ActivityType = 1")));
        }

        [Fact]
        public void APreviewOfAnotherTicketIsTrackedWhileOneIsInProgress()
        {
            var tracking = Service<IAutoTimeTrackingService>();
            // The group ticket is put in progress directly, so the preview below arrives while
            // another item is being tracked.
            tracking.SetStatus(User, new[] { new TrackTimeItemStatus { ObjectId = Problem1, TypeName = "SPSActivityTypeGroupTicket", StartDate = DateTime.UtcNow } });
            tracking.TrackUserAction(User, new TrackTimeUserAction
            {
                ID = Guid.NewGuid(), WidgetAction = TrackTimeWidgetActionTypes.NewTracking, WidgetType = TrackTimeWidgetTypes.ContentPreview,
                Items = new[] { new TrackTimeItemStatus { ObjectId = Incident, TypeName = "SPSActivityTypeIncident" } }
            });

            var ticket = tracking.GetStatus(User).Single().TicketId;
            // Stop runs before the assertion, so tracking ends even if the ticket id does not
            // match.
            tracking.Stop(User);
            Assert.Equal("I-1", ticket);
        }
    }
}
