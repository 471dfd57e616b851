// Stand-in for the application platform: a backup image of a computer offered for recovery.
using System;

namespace talnerex.SPS.Contracts.Common.DataContracts
{
    public class BackupImageInfo
    {
        public string ImageID { get; set; }
        public string ImageName { get; set; }
        public DateTime ImageDate { get; set; }
        public DateTime LastModified { get; set; }
        public string Partition { get; set; }
        public string Version { get; set; }
    }
}
