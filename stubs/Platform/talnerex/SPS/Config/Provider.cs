// Stand-in for the application platform: the entry point to the server's configuration.
namespace talnerex.SPS.Config
{
    /// <summary>Gives the configuration read from the settings the platform was started with.</summary>
    public static class Provider
    {
        private static readonly ConfigSettings Current = new ConfigSettings();

        public static ConfigSettings Settings => Current;

        public static ConfigSettings Instance => Current;
    }
}
