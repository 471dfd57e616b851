// Stand-in for the application platform: the inventory service's request to scan a device inventory.
using System;

namespace Valnonex.Inventory.Contracts.Commands
{
    public class ScanDeviceInventoryRequest
    {
        public Guid ConfigurationId { get; set; }
        public string TargetMessage { get; set; }
        public string Scope { get; set; }
        public object Settings { get; set; }
    }
}
