/*
 * Holds one application entry for a device as settable properties; DeviceId ties it to a device by
 * id, and LastSeen is a non-nullable DateTime.
 */
using System;

// ReSharper disable CheckNamespace
namespace Valnonex.MobileManagement.BizLogic.Api.DataContracts
    // ReSharper restore CheckNamespace
{
    public class MobileDeviceApplication
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public int DeviceId { get; set; }
        public string BundleIdentifier { get; set; }
        public long BundleSize { get; set; }
        public DateTime LastSeen { get; set; }
        public string PublishedBy { get; set; }
    }
}
