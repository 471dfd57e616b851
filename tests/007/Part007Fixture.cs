/*
 * Abstract base for the tests of this folder. It starts the platform in a new application folder
 * with the seed SQL and exposes the container, the database and the caches. It provides the GUIDs
 * of the seeded rows through Id and a settable signed-in user profile. Derived classes pass extra
 * settings or a fixed folder through the constructor.
 */
extern alias p007;
using System;
using System.Collections.Generic;
using System.IO;
using Valnonex.Common.Collections;
using Valnonex.Contracts.Common.Security;
using Valnonex.Hosting;
using Valnonex.Pandora.Contracts;
using p007::Valnonex.Pandora.Persistence;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Tests.Part007
{
    /// <summary>
    /// Starts the platform as the Host does with the seed of tests/007: navigation items N1/N2 (audience
    /// class), locations Berlin in Germany, org units Sales in Headquarters, roles R1/R2, workspace WS1
    /// (public, role R1) and the deactivated WS2, two active users and one asset.
    /// </summary>
    public abstract class Part007Fixture
    {
        /// <summary>
        /// Each GUID follows the Id pattern with a group per kind of seeded row, so tests and the
        /// seed refer to the same rows.
        /// </summary>
        protected static readonly Guid N1 = Id("8f00", 1), N2 = Id("8f00", 2);
        protected static readonly Guid Germany = Id("8f10", 1), Berlin = Id("8f10", 2), Headquarters = Id("8f12", 1), Sales = Id("8f12", 2);
        protected static readonly Guid R1 = Id("8f21", 1), R2 = Id("8f21", 2);
        protected static readonly Guid WS1 = Id("8f30", 1), WS2 = Id("8f30", 2);
        protected static readonly Guid U1 = Id("8f40", 1), U2 = Id("8f40", 2);

        /// <summary>
        /// Settings and the application folder are both optional; without a folder, each instance
        /// gets a new unique one under the temp path.
        /// </summary>
        protected Part007Fixture(IDictionary<string, string> settings = null, string appFolder = null)
        {
            AppFolder = appFolder ?? Path.Combine(Path.GetTempPath(), "h007-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(AppFolder);
            var all = new Dictionary<string, string>
            {
                ["ApplicationBasePath"] = AppFolder,
                ["SeedSql"] = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "007", "seed.sql"),
            };
            // Entries from settings are written after the defaults, so a caller can override
            // ApplicationBasePath or SeedSql.
            foreach (var setting in settings ?? new Dictionary<string, string>()) all[setting.Key] = setting.Value;
            // The assembly holding AudienceRepository is passed to the bootstrap together with the
            // settings.
            Container = Stubs.PlatformBootstrap.Start(all, new[] { typeof(AudienceRepository).Assembly });
        }

        protected DependencyContainer Container { get; }

        protected string AppFolder { get; }

        /// <summary>
        /// Db and Caches resolve from the container on every access.
        /// </summary>
        protected IDbProvider Db => Container.Get<IDbProvider>();

        protected ICacheProvider Caches => Container.Get<ICacheProvider>();

        /// <summary>
        /// n is written as 12 lowercase hex digits; for example, Id("8f30", 2) gives
        /// 07000000-0000-4000-8f30-000000000002 and n = 255 ends in 0000000000ff. group must be
        /// four hex digits, or the Guid constructor throws FormatException.
        /// </summary>
        protected static Guid Id(string group, int n) => new Guid($"07000000-0000-4000-{group}-{n:x12}");

        /// <summary>The signed-in user of a test.</summary>
        protected sealed class User : IPandoraUserProfile
        {
            public Guid UserId { get; set; }
            public bool IsAdmin { get; set; }
            /// <summary>
            /// Defaults to an empty array rather than null.
            /// </summary>
            public string[] Roles { get; set; } = new string[0];
            public Guid OrgUnit { get; set; }
            public Guid Location { get; set; }
            /// <summary>
            /// The participant is the user itself, so ParticipantId always equals UserId.
            /// </summary>
            public Guid ParticipantId => UserId;
            public string ParticipantName => "Doe";
            public bool IsDevelopmentMode { get; set; }
            public bool IsM42User { get; set; }
            public bool IsCustomizationMode { get; set; }
            public UserInfo GetInteractiveUserInfo(Guid userId = default(Guid)) => null;
            public void SaveInteractiveUserInfo(UserInfo info) { }
            public CalendarEntryInfo[] GetCalendarEntries(DateTime? dateFrom, DateTime? dateTo) => new CalendarEntryInfo[0];
            public bool IsNewLook() => true;
        }
    }
}
