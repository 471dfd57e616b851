// Stand-in for the application platform: asset management settings of the global configuration.
using System.Linq;

namespace talnerex.SPS.Utility.GlobalConfiguration
{
    public class AssetManagementConfigurationInfo : ConfigurationSection
    {
        /// <summary>The asset states whose licences count for compliance (setting RelevantForLicenseComplianceStatuses, comma-separated numbers).</summary>
        public StatusList RelevantForLicenseComplianceStatuses { get; private set; }

        public override void Reload()
        {
            RelevantForLicenseComplianceStatuses = new StatusList(Text("RelevantForLicenseComplianceStatuses", string.Empty));
        }

        /// <summary>A list of state numbers.</summary>
        public class StatusList
        {
            private readonly int[] _values;

            public StatusList(string text)
            {
                _values = (text ?? string.Empty).Split(',').Select(v => v.Trim()).Where(v => v.Length > 0).Select(int.Parse).ToArray();
            }

            /// <summary>The states as "1,2,3" for an SQL IN list.</summary>
            public string InList() => string.Join(",", _values);
        }
    }
}
