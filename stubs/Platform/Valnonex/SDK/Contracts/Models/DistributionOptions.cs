// Stand-in for the software-distribution server's SDK: the distribution options of a package in a group.
using System;

namespace Valnonex.SDK.Contracts.Models
{
    public class DistributionOptions
    {
        /// <summary>Schedule text of the server ("" = now, without end).</summary>
        public string Schedule { get; set; }

        /// <summary>Distribution command flags (collect 1, local install 2, uninstall 4).</summary>
        public int Commands { get; set; }

        public bool Wol { get; set; }

        public bool ApplyToChildElements { get; set; }

        public bool UserCanPostpone { get; set; }

        public int? RevokeCount { get; set; }

        public DateTime? RevokeDate { get; set; }
    }
}
