// Stand-in for the application platform.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Valnonex.Contracts.Platform.Data;

namespace talnerex.SPS.Contracts.ServiceManager.DataContracts
{
    public class TransmutationInfo
    {
        public Guid ObjectId { get; set; }
        public Guid[] ObjectIds { get; set; }
        public bool UpdateFavoriteView { get; set; }
        public string TargetTypeName { get; set; }
        public string SourceTypeName { get; set; }
        public bool RaiseCoRuTypeInsertEvent { get; set; }
    }
}
