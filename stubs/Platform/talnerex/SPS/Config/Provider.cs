// Stand-in for the application platform: the entry point to the server's configuration.
namespace talnerex.SPS.Config
{
    /// <summary>Gives the configuration read from the settings the platform was started with.</summary>
    public class Provider : ConfigSettings
    {
        private static readonly Provider Current = new Provider();

        public static ConfigSettings Settings => Current;

        public static Provider Instance => Current;

        /// <summary>The engine the provider observes for configuration changes (null: none).</summary>
        public Valnonex.Common.Configuration.SPSConfigurationEngine ObservedEngine { get; private set; }

        public void StartConfigurationObservation(Valnonex.Common.Configuration.SPSConfigurationEngine engine) => ObservedEngine = engine;
    }
}
