// Stand-in for the application platform: the reaction and solution points an agreement gives a ticket.
using System;

namespace talnerex.SPS.Contracts.ServiceManager.DataContracts
{
    public class EscalationPointsInfo
    {
        public DateTime? ReactionPoint { get; set; }
        public bool ReactionPointZeroValue { get; set; }
        public DateTime? SolutionPoint { get; set; }
        public bool SolutionPointZeroValue { get; set; }
    }
}
