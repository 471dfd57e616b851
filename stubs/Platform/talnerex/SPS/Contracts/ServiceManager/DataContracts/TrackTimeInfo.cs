// Stand-in for the application platform: one time tracking record to book on an activity.
using System;

namespace talnerex.SPS.Contracts.ServiceManager.DataContracts
{
    public class TrackTimeInfo
    {
        public Guid TypeId { get; set; }
        public Guid ObjectId { get; set; }
        public int ActivityType { get; set; }
        public DateTime Begin { get; set; }
        public DateTime End { get; set; }
        public string Description { get; set; }
        public float Minutes { get; set; }
        public bool ManuallyChanged { get; set; }
    }
}
