namespace Valnonex.ServiceManager.BizLogic.Components
{
    using Valnonex.Common;

    using talnerex.SPS.Utility.GlobalConfiguration;

    /// <summary>
    /// Global settings
    /// </summary>
    public class GlobalSettings
    {
        /// <summary>
        /// The logger.
        /// </summary>
        private readonly ILog _logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="GlobalSettings"/> class.
        /// </summary>
        /// <param name="logger">
        /// The logger.
        /// </param>
        public GlobalSettings(ILog logger)
        {
            this._logger = logger;
        }

        /// <summary>
        /// Reloads the global settings.
        /// </summary>
        public void ReloadSettings()
        {
            this.ReloadSettingsM42Services();
        }

        /// <summary>
        /// Reloads the settings RENVILIO services.
        /// </summary>
        private void ReloadSettingsM42Services()
        {
            // This reloads the shared provider instance, so every user of the global configuration
            // sees the change.
            GlobalConfigurationProvider.Instance.ReloadSettings();

            // Logged only after the reload returns. An exception from the reload skips this
            // message.
            this._logger.Info("M42Svc configuration was updated successfully");
        }
    }
}
