/*
 * Tests audience restrictions through AudienceManager, which Manager builds over repositories
 * sharing the fixture's Db and Caches, for whichever user is acting. Audiences written by one
 * manager are read back through a fresh repository or through a manager for a different user. The
 * checks therefore go through stored data, not one object's memory. Covered are role matching, the
 * unrestricted flag, parent locations, the admin bypass, aggregation over several objects and
 * parent lookups.
 */
extern alias p007;
using System;
using System.Linq;
using Valnonex.Contracts.Common.Security;
using p007::Valnonex.Pandora.BizLogic.Audience;
using p007::Valnonex.Pandora.Persistence;
using Valnonex.Persistence.Contracts;
using Xunit;

namespace Valnonex.Tests.Part007
{
    public class AudienceTests : Part007Fixture
    {
        /// <summary>
        /// Builds a new manager for the given user on each call. The same AudienceRepository
        /// instance is handed to both the manager and the navigation repository.
        /// </summary>
        private AudienceManager Manager(User user)
        {
            var audiences = new AudienceRepository(Db);
            return new AudienceManager(audiences, new AudienceDimensions(new AudienceDimensionsRepository(Db), Caches), new EntityDataRepository(Db),
                new WidgetInstanceRepository(Db), new NavigationRepository(Db, Container.Get<IGenericRecordRepositoryProvider>(), audiences),
                Db, Container.Get<ISchemaService>(), user, Caches);
        }

        [Fact]
        public void UpdateAudience_StoresRolesAndCheckAudienceFollowsThem()
        {
            var designer = new User { UserId = U1, IsDevelopmentMode = true };
            // The acting user has development mode on. The stored audience restricts N1 to role
            // R1.
            Manager(designer).UpdateAudience(new UpdateAudienceInfo { ObjectIds = new[] { N1 }, Audience = new AudienceInfo { Roles = new[] { R1 } } });

            // User roles are strings, so the role Guid is converted with ToString to match.
            Assert.True(Manager(new User { UserId = U2, Roles = new[] { R1.ToString() } }).CheckAudience(N1));
            Assert.False(Manager(new User { UserId = U2, Roles = new[] { R2.ToString() } }).CheckAudience(N1));
            // Configured is true once an audience has been stored for the object.
            Assert.True(new AudienceRepository(Db).GetAudience(new[] { N1 })[N1].Configured);
        }

        [Fact]
        public void UpdateAudience_UnrestrictedClearsTheMemberLists()
        {
            var manager = Manager(new User { UserId = U1, IsDevelopmentMode = true });
            manager.UpdateAudience(new UpdateAudienceInfo { ObjectIds = new[] { N2 }, Audience = new AudienceInfo { Unrestricted = true, Users = new[] { U1 }, Roles = new[] { R1 } } });

            var stored = new AudienceRepository(Db).GetAudience(new[] { N2 })[N2];
            Assert.True(stored.Unrestricted);
            Assert.Empty(stored.Users);
            Assert.Empty(stored.Roles);
            // A user with no roles or locations still passes on N2, because its audience is
            // unrestricted.
            Assert.True(Manager(new User { UserId = U2 }).CheckAudience(N2));
        }

        [Fact]
        public void CheckAudience_ParentLocationOfTheUserMatches()
        {
            var audience = new AudienceInfo { Configured = true, Locations = new[] { Germany } };

            // The audience lists only Germany. A user in Berlin passes through Berlin's parent
            // location. A user with only an org unit set does not match an audience built from
            // locations.
            Assert.True(Manager(new User { UserId = U2, Location = Berlin }).CheckAudience(new User { UserId = U2, Location = Berlin }, audience));
            Assert.False(Manager(new User { UserId = U2, Location = Germany }).CheckAudience(new User { UserId = U2, OrgUnit = Sales }, audience));
        }

        [Fact]
        public void CheckAudience_AdminPassesUnlessStrict()
        {
            var admin = new User { UserId = U1, IsAdmin = true };
            var audience = new AudienceInfo { Configured = true, Users = new[] { U2 } };

            // The admin passes without being listed in Users. Passing strictAdminCheck removes
            // that bypass, and the same check fails.
            Assert.True(Manager(admin).CheckAudience(admin, audience));
            Assert.False(Manager(admin).CheckAudience(admin, audience, strictAdminCheck: true));
        }

        [Fact]
        public void GetAggregatedAudience_IsUnrestrictedOnlyWhenEveryObjectIs()
        {
            var manager = Manager(new User { UserId = U1, IsDevelopmentMode = true });
            manager.UpdateAudience(new UpdateAudienceInfo { ObjectIds = new[] { N1 }, Audience = new AudienceInfo { Roles = new[] { R1 } } });
            manager.UpdateAudience(new UpdateAudienceInfo { ObjectIds = new[] { N2 }, Audience = new AudienceInfo { Unrestricted = true } });

            // noCache forces the stored audiences to be read. Because N1 is restricted, the
            // aggregate is not unrestricted, and it carries N1's single role.
            var aggregated = manager.GetAggregatedAudience(new[] { N1, N2 }, noCache: true);

            Assert.False(aggregated.Unrestricted);
            Assert.Equal(new[] { R1 }, aggregated.Roles);
        }

        [Fact]
        public void AudienceDimensions_GivesEveryParent()
        {
            var dimensions = new AudienceDimensions(new AudienceDimensionsRepository(Db), Caches);

            Assert.Equal(new[] { Germany }, dimensions.GetParentLocations(new[] { Berlin }));
            Assert.Equal(new[] { Headquarters }, dimensions.GetParentOrgUnits(new[] { Sales }));
            // A location without a parent gives an empty sequence, not null.
            Assert.Empty(dimensions.GetParentLocations(new[] { Germany }));
        }
    }
}
