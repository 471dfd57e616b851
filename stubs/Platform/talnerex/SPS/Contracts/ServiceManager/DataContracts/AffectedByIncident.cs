// Stand-in for the application platform.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Valnonex.Contracts.Platform.Data;

namespace talnerex.SPS.Contracts.ServiceManager.DataContracts
{
    public class AffectedByIncident
    {
        public Guid AssetId { get; set; }
        public Guid ServiceId { get; set; }
    }
}
