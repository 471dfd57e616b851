// Stand-in for the application platform: the closing of one problem.
using System;

namespace talnerex.SPS.Contracts.ServiceManager.DataContracts
{
    public class ProblemCloseInfo
    {
        public Guid Id { get; set; }
        public string SolutionHTML { get; set; }
    }
}
