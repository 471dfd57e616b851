// Stand-in for the application platform.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Valnonex.Contracts.Platform.Data;

namespace talnerex.SPS.Contracts.ServiceManager.DataContracts
{
    public class CloseIncidentsInfo
    {
        public Guid Id { get; set; }
        public Guid[] ObjectIds { get; set; }
        public bool SkipFailIfAlreadyClosed { get; set; }
        public string Comments { get; set; }
    }
}
