// Stand-in for the application platform: the closing of a problem as the service manager engine takes it.
using System;

namespace Valnonex.Contracts.ServiceManagement.DataContracts
{
    public class CloseProblemInfo
    {
        public Guid Id { get; set; }
        public string SolutionHTML { get; set; }
        public bool SendMailToUsers { get; set; }
        public bool SendMailToInitiator { get; set; }
        public bool InformFurtherUsers { get; set; }
    }
}
