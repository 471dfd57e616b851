// Stand-in for the application platform: front-end settings of the global configuration.
using System.Collections.Generic;
using System.Linq;

namespace talnerex.SPS.Utility.GlobalConfiguration
{
    /// <summary>Entries from the setting FrontendSettings ("key=value;key=value").</summary>
    public class FrontEndConfigurationInfo : ConfigurationSection
    {
        public List<KeyValuePair<string, string>> Configurations { get; private set; }

        public override void Reload()
        {
            Configurations = Text("FrontendSettings", string.Empty)
                .Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries)
                .Select(entry => entry.Split(new[] { '=' }, 2))
                .Select(parts => new KeyValuePair<string, string>(parts[0].Trim(), parts.Length > 1 ? parts[1].Trim() : string.Empty))
                .ToList();
        }
    }
}
