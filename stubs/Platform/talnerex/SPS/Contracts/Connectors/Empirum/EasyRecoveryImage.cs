// Stand-in for the application platform: a recovery image the Empirum connector knows for a computer.
using System;

namespace talnerex.SPS.Contracts.Connectors.Empirum
{
    public class EasyRecoveryImage
    {
        public string ImageID { get; set; }
        public string ImageName { get; set; }
        public DateTime ImageDate { get; set; }
        public DateTime LastModified { get; set; }
        public string Partitions { get; set; }
        public string Version { get; set; }
    }
}
