// Stand-in for the application platform: one rating of an entity.
using System;

namespace talnerex.SPS.Contracts.ServiceManager.DataContracts
{
    public class RatingInfo
    {
        public string EntityType { get; set; }
        public Guid EntityId { get; set; }
        public int Rate { get; set; }
        public string Comments { get; set; }
    }
}
