// Stand-in for the application platform.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Valnonex.Contracts.Platform.Data;

namespace talnerex.SPS.Contracts.ServiceManager.DataContracts
{
    public class KbEmailInfo : EmailInfo
    {
        public bool AddLinkToPortal { get; set; }
        public Guid KbObjId { get; set; }
        public string KbUrl { get; set; }
    }
}
