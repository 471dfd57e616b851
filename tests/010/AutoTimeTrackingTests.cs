/*
 * Sets up automatic time tracking through settings passed to the fixture, then checks the settings
 * and per-user answers the service returns.
 */
using System;
using System.Collections.Generic;
using Valnonex.Contracts.ServiceManagement.ServiceContracts;
using Xunit;

namespace Valnonex.Tests.Part010
{
    /// <summary>Automatic time tracking, on for everyone but one user.</summary>
    public class AutoTimeTrackingTests : Part010Fixture
    {
        /// <summary>
        /// This is the only user listed in DisabledForUsers.
        /// </summary>
        private static readonly Guid OptedOut = new Guid("10000000-0000-4000-8f01-000000000099");

        /// <summary>
        /// All settings are strings. The type list is comma-separated, and Threshold comes back as
        /// the number 30.
        /// </summary>
        public AutoTimeTrackingTests() : base(new Dictionary<string, string>
        {
            ["TimeTracking.Mode"] = "2",
            ["TimeTracking.EnabledForRoles"] = "b8f569f3-8ef5-e011-ace1-0021974c3aef",
            ["TimeTracking.DisabledForUsers"] = OptedOut.ToString(),
            ["TimeTracking.SupportedActivityCiTypes"] = "SPSActivityTypeIncident,SPSActivityTypeServiceRequest",
            ["TimeTracking.Threshold"] = "30",
        })
        {
        }

        [Fact]
        public void SettingsAreOnForTheEveryoneRoleButNotForADisabledUser()
        {
            var tracking = Service<IAutoTimeTrackingService>();

            var settings = tracking.GetSettings(User);
            Assert.True(settings.IsEnabled);
            Assert.Equal(new[] { "SPSActivityTypeIncident", "SPSActivityTypeServiceRequest" }, settings.SupportTypes);
            Assert.Equal(30, settings.Threshold);
            // The role setting does not override the per-user opt-out, and an opted-out user has
            // no status at all.
            Assert.False(tracking.IsEnabled(OptedOut));
            Assert.Null(tracking.GetStatus(OptedOut));
        }
    }
}
