extern alias p007;
using System;
using System.Collections.Generic;
using Valnonex.DWP.Workflows.BizLogic;
using Valnonex.Hosting;

namespace Valnonex.Tests.Part004
{
    /// <summary>
    /// Starts the platform as the Host does with the seed of tests/004: categories C1 (Tickets, German name) and C2,
    /// functions F1 (Upper, enabled) and F2 (AddDays, disabled), journal templates 1 and 2, trigger T1
    /// (OnRecordCreation) and step S1 (create_ticket), XAML workflow X1 (never released), flow W1 (released, active),
    /// the user type SPSUserType (class SPSUserClassBase: LastName, Manager); signed in: designer U1.
    /// </summary>
    public abstract class Part004Fixture
    {
        protected static readonly Guid C1 = Id("8a01", 1), C2 = Id("8a01", 2), F1 = Id("8b01", 1), F2 = Id("8b01", 2);
        protected static readonly Guid T1 = Id("8d00", 1), S1 = Id("8d00", 2), S1Subject = Id("8d03", 0x11), X1 = Id("8e00", 1);
        protected static readonly Guid U1 = Id("8f41", 1), U1Object = Id("8f40", 1);

        protected Part004Fixture()
        {
            var folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "h004-" + Guid.NewGuid().ToString("N"));
            Container = Stubs.PlatformBootstrap.Start(new Dictionary<string, string>
            {
                ["ApplicationBasePath"] = folder,
                ["SeedSql"] = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "004", "seed.sql"),
                ["BlobFolder"] = System.IO.Path.Combine(folder, "blob"),
                ["SpsUserName"] = "Designer", ["SpsUserObjectID"] = U1Object.ToString(), ["SpsUserFragmentID"] = U1.ToString(),
            }, new[]
            {
                // as the Host loads them: 007 (user profile, entity data, localized strings, change sessions), 001 (the
                // workflow repository), 005 (the user profile's own services)
                typeof(p007::Valnonex.Pandora.BizLogic.Properties.DependencyRegistrator).Assembly,
                typeof(Valnonex.ServiceRepository.BizLogic.Services.XamlComponentService).Assembly,
                typeof(Valnonex.LicenseManager.BizLogic.DependencyRegistrator).Assembly,
                typeof(FlowFunctionService).Assembly
            });
        }

        protected DependencyContainer Container { get; }

        protected T Get<T>() => Container.Get<T>();

        protected static Guid Id(string group, int n) => new Guid($"04000000-0000-4000-{group}-{n:x12}");

        /// <summary>Runs the action under the culture (German: LCID 7 translations apply).</summary>
        protected static T InCulture<T>(string culture, Func<T> action)
        {
            var saved = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(culture);
            try
            {
                return action();
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = saved;
            }
        }
    }
}
