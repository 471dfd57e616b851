// Stand-in for the application platform: the mobile device facts the clients show.
using System;

namespace talnerex.SPS.Contracts.AssetManager.DataContracts
{
    public class MobileDeviceInfo
    {
        public Guid ObjectID { get; set; }
        public int ID { get; set; }
        public string Name { get; set; }
        public Guid LocationID { get; set; }
        public string OSName { get; set; }
    }
}
