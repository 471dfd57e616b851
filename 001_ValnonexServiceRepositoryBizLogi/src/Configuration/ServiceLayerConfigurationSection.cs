using System.Configuration;

namespace Valnonex.ServiceRepository.BizLogic.Configuration
{
    /// <summary>
    /// Holds the service layer settings read from the application configuration file.
    /// </summary>
    public class ServiceLayerConfigurationSection : ConfigurationSection
    {
        /// <summary>
        /// Gets or sets the name of the web application. This is the part of the URI that identifies the web service application.
        /// </summary>
        /// <value>
        /// The name of the web application.
        /// </value>
        [ConfigurationProperty("webApplicationName")]
        public string WebApplicationName
        {
            get { return (string) this["webApplicationName"]; }
            set { this["webApplicationName"] = value; }
        }

        /// <summary>
        /// Gets or sets the web site port. The default is 80 (if not set in the config file)
        /// </summary>
        /// <value>
        /// The port of the web application.
        /// </value>
        [ConfigurationProperty("webSitePort")]
        public int WebSitePort
        {
            // A missing attribute and an explicit 0 both fall back to port 80; any other stored
            // int is returned as is.
            get { return this["webSitePort"] is int && (int) this["webSitePort"] != 0 ? (int) this["webSitePort"] : 80; }
            set { this["webSitePort"] = value; }
        }
    }
}
