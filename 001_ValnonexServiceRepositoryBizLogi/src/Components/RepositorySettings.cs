/*
 * Holds repository folder paths and builds service URLs, reading the service layer configuration
 * section once in the static constructor. The application name and port come from that section
 * when present, otherwise fixed defaults; together with the configured host they form
 * ServiceApplicationUri, and the Get...Uri helpers build host-relative paths under the same
 * application name.
 */
using System;
using System.Configuration;
using Valnonex.ServiceRepository.BizLogic.Configuration;
using talnerex.SPS.Config;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    public static class RepositorySettings
    {
        static RepositorySettings()
        {
            var serviceConfigurationSection =
                (ServiceLayerConfigurationSection) ConfigurationManager.GetSection("valnonex.serviceLayer");

            if (serviceConfigurationSection != null)
            {
                ServicesWebApplicationName = serviceConfigurationSection.WebApplicationName;
                ServicesWebApplicationPort = serviceConfigurationSection.WebSitePort;
            }
            else
            {
                // Defaults used when the configuration section is absent; port 80 also makes the
                // URI omit its port.
                ServicesWebApplicationName = "M42Services";
                ServicesWebApplicationPort = 80;
            }

            // The services host is read from the SPS configuration provider with localhost as the
            // fallback argument.
            var hostName = Provider.Instance.GetString("Valnonex.ServiceLayer-servicesHost", "localhost");
            ServiceApplicationUri =
                new Uri(string.Concat("http://", hostName,
                                      (ServicesWebApplicationPort == 80)
                                          ? string.Empty
                                          : (":" + ServicesWebApplicationPort),
                                      "/",
                                      ServicesWebApplicationName, "/"));
        }

        public static string Folder = @"../ServiceRepository/";
        public static string WorkflowObsoleteFolder = "WF";
        /// <summary>
        /// These paths are relative and built from Folder when the type initializes, so changing
        /// Folder later does not update the derived fields.
        /// </summary>
        public static string AssembliesFolder = Folder + @"BinaryComponents/";
        public static string ImagesFolder = @"../WM/Images/";
        public static string WebConfigTemplateFileName = "web.config.template";
        public static string WebConfigTemplate = Folder + WebConfigTemplateFileName;
        public static string ServiceRepositoryOutBox = Folder + @"ServiceRepositoryOutBox/";
        /// <summary>
        /// Incoming and outgoing packages share one folder.
        /// </summary>
        public static string ServiceRepositoryInBox = ServiceRepositoryOutBox;
        public static string ResourceManagerServiceName = "RepositoryResourceService.svc";

        public static string ServicesWebApplicationName { get; private set; }
        public static int ServicesWebApplicationPort { get; private set; }

        public static Uri ServiceApplicationUri { get; private set; }


        /// <summary>
        /// Empty input yields an empty string; backslashes become slashes, so "lib\a.dll" gives
        /// "/App/RepositoryResourceService.svc/Assembly/lib/a.dll".
        /// </summary>
        public static string GetRepositoryAssemblyUri(string assemblyName)
        {
            return string.IsNullOrEmpty(assemblyName) ? string.Empty : "/" + ServicesWebApplicationName + "/" +
                                                                       ResourceManagerServiceName +
                                                                       "/Assembly/" +
                                                                       assemblyName.Replace("\\", "/");
        }

        public static string GetRepositoryImageUri(string imageName)
        {
            return string.IsNullOrEmpty(imageName) ? string.Empty : "/" + ServicesWebApplicationName + "/" +
                                                                    ResourceManagerServiceName +
                                                                    "/Image/" + imageName.Replace("\\", "/");
        }

        public static string GetRepositoryXamlUri(Guid versionId)
        {
            // An empty id is rejected with ArgumentNullException because the id forms the last
            // path segment.
            if (versionId == Guid.Empty)
            {
                throw new ArgumentNullException("versionId");
            }

            return string.Format("/{0}/{1}/Xaml/{2}", ServicesWebApplicationName, ResourceManagerServiceName, versionId);
        }

    }
}
