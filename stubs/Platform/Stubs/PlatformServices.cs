// Stand-in for the application platform: the services the platform itself registers before the modules.
using Valnonex.Hosting;

namespace Stubs
{
    public static class PlatformServices
    {
        /// <summary>Registers the platform's own services (data layer, settings, resources, ...).</summary>
        public static void Register(DependencyContainer container)
        {
        }

        /// <summary>Creates the in-process database and runs the seed SQL file (a path; none: empty database).</summary>
        public static void Seed(string seedSqlPath)
        {
        }
    }
}
