// Stand-in for the application platform: the start sequence of the application server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Valnonex.Hosting;
using Valnonex.Hosting.Contracts;

namespace Stubs
{
    /// <summary>
    /// Makes the server's folders, builds the container, registers the platform's own services, seeds the data
    /// layer, starts the local server replacements and runs every module's registrator, in that order.
    /// </summary>
    public static class PlatformBootstrap
    {
        public static DependencyContainer Start(IDictionary<string, string> settings, IEnumerable<Assembly> modules)
        {
            StubSettings.Load(settings);
            // a start begins with the server's own bin folder, whatever code of an earlier start set
            talnerex.SPS.Config.Provider.Instance.OverrideApplicationBinFolder = null;
            string basePath = Path.GetFullPath(StubSettings.Get("ApplicationBasePath") ?? Path.Combine(Path.GetTempPath(), "valnonex-app"));
            StubSettings.Set("ApplicationBasePath", basePath);
            // the server's folders: the modules run with its bin folder as the current folder, beside the folders it keeps
            foreach (string folder in new[] { "bin", "ServiceRepository/BinaryComponents", "WM/Images/Workflows/Workflow", "Certificates", "Licensing" })
                Directory.CreateDirectory(Path.Combine(basePath, folder));
            Directory.SetCurrentDirectory(Path.Combine(basePath, "bin"));
            // the signed-in user the settings name is on the starting thread, where the server puts a request's user
            System.Threading.Thread.CurrentPrincipal = talnerex.SPS.Security.SpsPrincipal.FromSettings()
                ?? (System.Security.Principal.IPrincipal)new System.Security.Principal.GenericPrincipal(new System.Security.Principal.GenericIdentity(""), new string[0]);

            // as an ASP.NET host does (autoConfig), outgoing connections to one server are not limited to two
            System.Net.ServicePointManager.DefaultConnectionLimit = 12 * Environment.ProcessorCount;
            var container = new DependencyContainer();
            ContainerFactory.Container = container;
            ContainerFactory.Resolver = container;
            CommonServiceLocator.ServiceLocator.SetLocatorProvider(() => new ContainerServiceLocator(container));
            PlatformServices.Register(container);
            PlatformServices.Seed(StubSettings.Get("SeedSql"));
            LocalServers.StartAll();

            foreach (Assembly module in modules)
            {
                foreach (Type type in LoadableTypes(module).Where(t => IsRegistrator(t)))
                {
                    var registrator = (IDependencyRegistrator)Activator.CreateInstance(type, true);
                    registrator.Register(container, container);
                }
            }
            return container;
        }

        /// <summary>Puts a web request to the server for <paramref name="path"/> on the calling thread, as the web server does around each call it serves; null: none.</summary>
        public static void WebRequest(string path)
        {
            // the web application the requests run in: the application folder at the root path, as the web server sets it up
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".appPath", StubSettings.Get("ApplicationBasePath") + Path.DirectorySeparatorChar);
            System.Web.HttpContext.Current = path == null ? null
                : new System.Web.HttpContext(new System.Web.HttpRequest("", "http://127.0.0.1/" + path, ""), new System.Web.HttpResponse(TextWriter.Null));
        }

        /// <summary>The module's types that can be loaded (a type that needs WF4 cannot on Mono).</summary>
        private static IEnumerable<Type> LoadableTypes(Assembly module)
        {
            try
            {
                return module.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        /// <summary>
        /// True for a registrator class. A type whose fields need an assembly Mono does not have
        /// (System.Activities: WF4) cannot be inspected and is not one.
        /// </summary>
        private static bool IsRegistrator(Type type)
        {
            try
            {
                return typeof(IDependencyRegistrator).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface;
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }
    }
}
