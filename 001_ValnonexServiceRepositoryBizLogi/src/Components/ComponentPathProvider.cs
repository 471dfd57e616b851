using Valnonex.ServiceRepository.Contracts.Components;
using Valnonex.ServiceRepository.Contracts.DataContracts;

using System;
using System.IO;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    public class ComponentPathProvider : IComponentPathProvider
    {
        /// <summary>
        /// The component type is ignored, so every component uses baseFolder\bin.
        /// </summary>
        public string GetBinDirectoryForType(string baseFolder, ComponentType componentType)
        {
            return Path.Combine(baseFolder, "bin");
        }

        private static Uri GetServicesApplicationUri(string serverName, string scheme)
        {
            if (string.IsNullOrEmpty(serverName))
            {
                serverName = "localhost";
            }

            return new Uri(string.Format("{0}://{1}{2}/{3}/", scheme, serverName, RepositorySettings.ServicesWebApplicationPort != 80 ? ":" + RepositorySettings.ServicesWebApplicationPort : string.Empty, RepositorySettings.ServicesWebApplicationName));
        }

        /// <summary>
        /// Generates an Absolute Uri from a relative path to the Services Web application.
        /// </summary>
        /// <param name="serverName">The Name of the server we are generating the query for. If null or empty then it will use the localhost. Do not include the service web application path.</param>
        /// <param name="relativeUrl">The relative path to resolve.</param>
        /// <returns>An absolute Uri.</returns>
        public Uri GetServiceRelativeUri(string serverName, string relativeUrl)
        {
            return GetServiceRelativeUri(serverName, "http", relativeUrl);
        }

        /// <summary>
        /// Generates an Absolute Uri from a relative path to the Services Web application.
        /// </summary>
        /// <param name="serverName">The Name of the server we are generating the query for. If null or empty then it will use the localhost. Do not include the service web application path.</param>
        /// <param name="scheme">The scheme used to generate the url.</param>
        /// <param name="relativeUrl">The relative path to resolve.</param>
        /// <returns>An absolute Uri.</returns>
        public Uri GetServiceRelativeUri(string serverName, string scheme, string relativeUrl)
        {
            var appUrl = GetServicesApplicationUri(serverName, scheme);
            // The trailing slash on the base URI makes a relative path without a leading "/"
            // resolve under the application. A path with a leading "/" resolves from the host
            // root.
            return new Uri(appUrl, relativeUrl);
        }


    }
}
